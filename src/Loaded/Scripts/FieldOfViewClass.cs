/*
 * Models a sight sector as points at sight distance around the origin _p0. The sector is split
 * into two edges for sectors up to π and four for wider ones. Call Initialise first to build the
 * points. SetRotateAngle then rebuilds them for a new heading, and CheckInside tests a target's
 * distance vector against them using Vec2.CheckLineIntersection.
 */
using System;
using UnityEngine;
using SimpleJSON;
using BestHTTP.SocketIO;
using Zoo;
using Holoville.HOTween;
using lib.utils;


public class FieldOfViewClass
{
	private float _sightDistance;
	private float _halfSightSector;
	private float _extraSightSector;
	private float _rotate;
	
	private bool _need5points;
	private Vec2 localTarget = new Vec2(0, 0);
	private Vec2 _p0 = new Vec2(0, 0), _p1 = new Vec2(0, 0), _p2 = new Vec2(0, 0), _p3 = new Vec2(0, 0),
	_p4 = new Vec2(0, 0), _p5 = new Vec2(0, 0), _p6 = new Vec2(0, 0);

	public FieldOfViewClass()
	{
	}
	
	public void Initialise(UnityEngine.Object inOwner,
	                       float inDistance, 
	                       float inSector)
	{
		_sightDistance = inDistance;
		
		// The sector's magnitude is capped at 2π − π/100, just short of a full circle.
		float fixedSector = Mathf.Min( Mathf.Abs( inSector ), ( Mathf.PI * 2  ) - ( Mathf.PI / 100 ) );
		
		if(fixedSector <= (float)(Math.PI))
		{
			_halfSightSector = fixedSector / 2;
		} else
		{
			// Wider than π, the half sector stays π/2 and the rest is split to each side, e.g.
			// 3π/2 gives π/4 extra, putting _p4 and _p5 at ±3π/4.
			_halfSightSector = (float)(Math.PI) / 2;
			_extraSightSector = (fixedSector - (float)(Math.PI)) / 2;
			_need5points = true;
		}

		// This builds the points at angle 0. Because _rotate starts at 0, a later
		// SetRotateAngle(0) skips rebuilding.
		this.Rotate();
	}
	
	public void Destroy()
	{
		_p0 = null;
		_p1 = null;
		_p2 = null;
		_p3 = null;
		_p4 = null;
		_p5 = null;
		_p6 = null;
	}
	
	private void Rotate(float inAngleRadian = 0)
	{
		_p1.PolarToCartesian(_sightDistance, _halfSightSector + inAngleRadian);
		_p2.PolarToCartesian(_sightDistance, inAngleRadian);
		_p3.PolarToCartesian(_sightDistance, -_halfSightSector + inAngleRadian);
		
		if(_need5points)
		{
			_p4.PolarToCartesian(_sightDistance, (-_halfSightSector - _extraSightSector) + inAngleRadian);
			_p5.PolarToCartesian(_sightDistance, (_halfSightSector + _extraSightSector) + inAngleRadian);
			
			// _p6 mirrors _p2 through the origin, so it is the point directly behind the heading.
			_p6.x = -_p2.x;
			_p6.y = -_p2.y;
		}
	}
	
	public void SetRotateAngle(float inAngleRadian = 0)
	{
		if(_rotate != inAngleRadian)
		{
			_rotate = inAngleRadian;
			
			this.Rotate (_rotate);
		}
	}
	
	public bool CheckInside(Vec2 inGP0, Vec2 inTarget, Vec2 inDistanceVector)
	{
		// Targets beyond the sight distance are rejected before any geometry.
		if(inDistanceVector.length > _sightDistance)
		{
			return false;
		}
		
		localTarget.x = -inDistanceVector.x;
		localTarget.y = -inDistanceVector.y;
		
		if(!_need5points)
		{
			// Narrow case: the target counts as inside when the line from the heading point _p2 to
			// it crosses neither edge.
			if(Vec2.CheckLineIntersection(_p0, _p1, _p2, localTarget) == null &&
			   Vec2.CheckLineIntersection(_p0, _p3, _p2, localTarget) == null)
			{
				return true;
			} else
			{
				return false;
			}
		} else
		{
			// Wide case: the target counts as inside when the line from the rear point _p6 to it
			// crosses either outer edge.
			if(Vec2.CheckLineIntersection(_p0, _p5, _p6, localTarget) != null ||
			   Vec2.CheckLineIntersection(_p0, _p4, _p6, localTarget) != null)
			{
				return true;
			} else
			{
				return false;
			}
		}
	}
}
