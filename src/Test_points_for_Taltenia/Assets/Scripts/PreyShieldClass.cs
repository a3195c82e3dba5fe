/*
 * Shield fish whose head-pattern pieces must be bitten off before it can be eaten. Each reset
 * restores every piece, shuffles removal order, randomly pre-removes some pieces, and puts the
 * side piece first. Each successful bite removes up to two pieces and animates them drifting away,
 * with a one-second gap between bites. Once no pieces remain, CanBeEaten returns true. Animation
 * speed follows the fish's speed state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using lib.utils;

public class PreyShieldClass : PreyBaseClass 
{
	private delegate void HeadPatternCompleteDelegate(EasyMonoBehaviour headPattern);

	private int _lastBiten;
	[SerializeField] private GameObject _headPatternGroup;
	[SerializeField] private List<EasyMonoBehaviour> _headPattern = new List<EasyMonoBehaviour>();
	private List<int> _shieldPieces = new List<int>();
	/// <summary>
	/// Static, so it is shared by every shield fish: the first instance to initialise records the
	/// positions, and all others reuse them.
	/// </summary>
	private static List<Vector3> _headPatternStartPositions;
	
	public PreyShieldClass():base ()
	{
	}

	public override void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		//Record the start position for each of the head pattern pieces.
		if(_headPatternStartPositions == null)
		{
			_headPatternStartPositions = new List<Vector3>();

			for(int i = 0, count = _headPattern.Count; i < count; i++)
			{
				Vector3 position = _headPattern[i].transform.localPosition;
				_headPatternStartPositions.Add(new Vector3(position.x, position.y, position.z));
			}
		}

		base.Initialise (inPond, inType, inData);
	}
	
	protected override void RunTimeReset()
	{
		base.RunTimeReset ();
		
		// Pieces tweened away were reparented and faded out, so all must be reparented,
		// repositioned and made visible again.
		for (int i = _headPattern.Count, index = 0; index < i; index++) 
		{
			EasyMonoBehaviour headPatternPiece = _headPattern[index];
			headPatternPiece.transform.SetParent(_headPatternGroup.transform);
			headPatternPiece.x = _headPatternStartPositions[index].x;
			headPatternPiece.y = _headPatternStartPositions[index].y;
			headPatternPiece.z = _headPatternStartPositions[index].z;
			headPatternPiece.alpha = 1;
			headPatternPiece.transform.localEulerAngles = Vector3.zero;
			headPatternPiece.gameObject.SetActive(true);
		}
		
		_shieldPieces.Clear();

		// Indices 0-3 are the head-pattern pieces; their shuffled order is the removal order.
		for (int i = 0; i < 4; i++)
		{
			_shieldPieces.Add(i);
		}

		Common.ShuffleList<int>(_shieldPieces);

		//Randomly remove some head pattern pieces.
		if(UnityEngine.Random.value < 0.3f)
		{
			// Each call removes two pieces, so a fish spawns with 4, 2 or 0 removable pieces.
			RemoveShield(false);
		}
		
		if(UnityEngine.Random.value < 0.3f)
		{
			RemoveShield(false);
		}

		//The side of the shield is the first piece.
		_shieldPieces.Insert(0, 4);

		InitialBehavior (5.24646f);		
	}

	//Remove up to 2 head pattern pieces.
	private void RemoveShield(bool inShouldTween = true)
	{
		// Takes pieces from the front of _shieldPieces; if it is empty, nothing happens.
		for(int i = 0; i < 2; i++)
		{
			//Check for pieces to remove.
			if(_shieldPieces.Count > 0)
			{
				int pieceIndex = _shieldPieces[0];
				_shieldPieces.RemoveAt(0);
				_headPattern[pieceIndex].gameObject.SetActive(false);

				//Animate the piece removal.
				if(inShouldTween)
				{
					EasyMonoBehaviour headPatternPiece = _headPattern[pieceIndex];
					// Reactivated only to play the removal tween, and hidden again by
					// RemoveShieldHandler when the tween completes.
					headPatternPiece.gameObject.SetActive(true);
					// Moving the piece to the fish's parent leaves it behind in the pond instead
					// of following the fish.
					headPatternPiece.transform.parent = transform.parent;
					
					Tween tween = new Tween(headPatternPiece, 3f, lib.utils.Common.Transitions.LINEAR, true);
					tween.fadeTo(0);
					
					//Drift away by a random offset.
					float sin = Mathf.Sin(UnityEngine.Random.value * Mathf.PI * 2);
					// Both axes use the same sin, so the piece drifts along a diagonal up to 50
					// units either way from the fish's current position.
					tween.moveTo(x + sin * 50, y + sin * 50);
					tween.OnCompleteArgs = new object[]{headPatternPiece};
					tween.OnComplete += RemoveShieldHandler;
					
					tween.Activate();
				}
			}
		}
	}
	
	private void RemoveShieldHandler(object sender, EventArgs e)
	{
		Tween tween = sender as Tween;
		
		if(tween != null && tween.OnCompleteArgs != null)
		{
			object[] args = tween.OnCompleteArgs;
			HideHeadPatternPiece((EasyMonoBehaviour)args[0]);
		}
	}

	private void HideHeadPatternPiece(EasyMonoBehaviour target)
	{
		target.gameObject.SetActive(false);
	}
	
	public override bool CanBeEaten(FishControlClass inPredator)
	{
		// Times are in milliseconds, so bites less than 1000 ms after the last one are ignored.
		if(Time.unscaledTime * 1000 < _lastBiten + 1000)
			return false;
		
		if (_shieldPieces != null && _shieldPieces.Count == 0)
			return true;

		// The integer Range excludes its upper bound, so this plays a sound named "1" to "6".
		AudioClass.Play((UnityEngine.Random.Range(1, 7)).ToString());
		RemoveShield (true);
		_lastBiten = (int)(Time.unscaledTime * 1000);
		
		if(inPredator is PlayerFishClass)
			((PlayerFishClass)inPredator).PlayBiteAnimation();
		
		return false;
	}
	
	public override void FrameRender ()
	{
		if (_animation != null)
		{
			// Playback speed is the ratio of the current speed to normal speed; for example,
			// speed_fast 6 over speed_normal 3 plays at double speed.
			if (_status == 0)
				_animation["ShieldfishAnimation"].speed = 1;
			else if (_status == 1)
				_animation["ShieldfishAnimation"].speed = _attributes.speed_fast / _attributes.speed_normal;
			else
				_animation["ShieldfishAnimation"].speed = _attributes.speed_fastest / _attributes.speed_normal;
		}
		
		base.FrameRender ();
	}
}
