using UnityEngine;

namespace lib.utils
{
// mutable 2D vector; the setters return this so calls can be chained
public class Vec2
{
	public float x;
	public float y;

	public Vec2(float inX, float inY)
	{
		x = inX;
		y = inY;
	}

	public float length
	{
		get { return Mathf.Sqrt(x * x + y * y); }
	}

	// anticlockwise from 3 o'clock
	public float AngleInRadians
	{
		get { return Mathf.Atan2(y, x); }
	}

	public Vec2 Set(float inX, float inY)
	{
		x = inX;
		y = inY;
		return this;
	}

	public Vec2 Set(Vector3 inVector)
	{
		return Set(inVector.x, inVector.y);
	}

	public Vec2 Copy(Vec2 inOther)
	{
		return Set(inOther.x, inOther.y);
	}

	public Vec2 Sum(Vec2 inOther)
	{
		return Set(x + inOther.x, y + inOther.y);
	}

	public Vec2 Subtract(Vec2 inOther)
	{
		return Set(x - inOther.x, y - inOther.y);
	}

	public Vec2 Scale(float inFactor)
	{
		return Set(x * inFactor, y * inFactor);
	}

	public Vec2 Normalize()
	{
		float len = length;
		return len > 0f ? Set(x / len, y / len) : this;
	}

	public Vec2 rotate(float inRadians)
	{
		float cos = Mathf.Cos(inRadians);
		float sin = Mathf.Sin(inRadians);
		return Set(x * cos - y * sin, x * sin + y * cos);
	}

	public void PolarToCartesian(float inLength, float inRadians)
	{
		Set(inLength * Mathf.Cos(inRadians), inLength * Mathf.Sin(inRadians));
	}

	// signed angle to turn this direction onto inOther, in [-PI, PI]
	public float AngleBetween(Vec2 inOther)
	{
		return Mathf.Atan2(x * inOther.y - y * inOther.x, x * inOther.x + y * inOther.y);
	}

	// difference of the two headings, wrapped into (-PI, PI]
	public float RangedAngleBetween(Vec2 inOther)
	{
		return Common.NormaliseAngleRadians(inOther.AngleInRadians - AngleInRadians);
	}

	// eases towards inTarget, frame-rate independent
	public void InterpTo(Vec2 inTarget, float inElapsedSeconds, float inRate)
	{
		float f = 1f - (float)System.Math.Exp(-inRate * inElapsedSeconds);
		Set(x + (inTarget.x - x) * f, y + (inTarget.y - y) * f);
	}

	// where segment inA1-inA2 crosses segment inB1-inB2, or null
	public static Vec2 CheckLineIntersection(Vec2 inA1, Vec2 inA2, Vec2 inB1, Vec2 inB2)
	{
		float rx = inA2.x - inA1.x, ry = inA2.y - inA1.y;
		float sx = inB2.x - inB1.x, sy = inB2.y - inB1.y;
		float d = rx * sy - ry * sx;
		if (d == 0f)
		{
			return null;
		}
		float qx = inB1.x - inA1.x, qy = inB1.y - inA1.y;
		float ua = (qx * sy - qy * sx) / d;
		float ub = (qx * ry - qy * rx) / d;
		if (ua < 0f || ua > 1f || ub < 0f || ub > 1f)
		{
			return null;
		}
		return new Vec2(inA1.x + ua * rx, inA1.y + ua * ry);
	}
}
}
