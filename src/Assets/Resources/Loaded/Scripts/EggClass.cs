/*
 * Runs one pond egg: a sprite with a child blob that wobbles in scale and position, and a centre
 * symbol that changes as the egg nears hatching. Initialise must run first, because it loads the
 * shared sprites and creates the blob component that the alpha setter writes to. LaunchNewEgg then
 * parents the egg into the pond, positions it and fades it in. Outside code calls FrameUpdate
 * every tick. In the two hatch modes, that call advances a timer until the animation completes,
 * then either finishes the sequence or, if Hatch has not supplied genetics, pauses the pond behind
 * a retry alert.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using lib.utils;
using lib;
using Holoville.HOTween;
using AssetBundles;
using lib.locale;

public class EggClass : EasyMonoBehaviour
{
	public const float IN_POND_EGG_SCALE = 0.58f;

	public enum EggMode { UI, GAME_INTRO_SEQUENCE, HATCH_TO_FISH, INCUBATING };

	/// <summary>
	/// Shared by every egg and loaded only by the first Initialise call that finds them null.
	/// </summary>
	private static Sprite _eggCenterNormal;
	private static Sprite _eggCenterGlow;
	private static Sprite _eggCenterHatch;
	public GameObject Blob;
	private EasyMonoBehaviour _blob;

	const int EGG_CENTER_STATUS_NORMAL	= 1;
	const int EGG_CENTER_STATUS_GLOW	= 2;
	const int EGG_CENTER_STATUS_HATCH	= 3;
	public const int NormalEggCollectionEvent = GameDataClass.COLLECTION_NONE;
	public const int CollectionCompleteEvent = GameDataClass.COLLECTION_PATTERN_COMMON_COMPLETE;
	public const int CollectionCompleteRareEvent = GameDataClass.COLLECTION_PATTERN_RARE_COMPLETE;

	/// <summary>
	/// Stays null until Hatch is called; EggToFishModeFrameUpdate checks it to decide between
	/// completing the hatch and asking for a retry.
	/// </summary>
	private GeneticsClass _pendingHatchlingsGenetics;
	private EggDataClass _eggData;
	/// <summary>
	/// Set once the completion call has been made, so the non-intro path does not call it again on
	/// later frames.
	/// </summary>
	private bool _hatchRequestPrepared = false;
	private bool _requestingRetry = false;

	private float _eggToFishAnimationTime = 0f;

	private	Sprite	_lastCenter = null;

	private EggMode _eggMode;


	// roaming logic
	private float _targetX;
	/// <summary>
	/// Scale wobble state for the blob; the Y target is always 2 minus the X target, so one axis
	/// stretches as the other squashes.
	/// </summary>
	private float _targetY;
	private float _sourceX;
	private float _sourceY;
	private float _elapsed;
	private float _duration;

	/// <summary>
	/// Position wobble state for the blob, with offsets picked within plus or minus 0.03 of its
	/// origin.
	/// </summary>
	private float _pTargetX;
	private float _pTargetY;
	private float _pSourceX;
	private float _pSourceY;
	private float _pElapsed;
	private float _pDuration;

	private float _baseScaleX;
	private float _baseScaleY;

	private int _eggCollectionEventType = 0;

	public EggClass()
	{
	}

	/// <summary>
	/// Call before LaunchNewEgg or FrameUpdate: Id, Data and INCUBATING-mode updates read the egg
	/// data passed here, and alpha needs the blob component created below.
	/// </summary>
	public void Initialise(EggDataClass inEggData = null, EggMode inEggMode = EggMode.INCUBATING)
	{
		if(_eggCenterNormal == null) _eggCenterNormal = AssetBundleManager.LoadSprite( "zkpond", "SymbolEggCenterNormal0000", false );
		if(_eggCenterGlow == null) _eggCenterGlow = AssetBundleManager.LoadSprite( "zkpond", "SymbolEggCenterGlow0000", false );
		if(_eggCenterHatch == null) _eggCenterHatch = AssetBundleManager.LoadSprite( "zkpond", "SymbolEggCenterHatch0000", false );

		_eggData = inEggData;
		_eggMode = inEggMode;
		_baseScaleX = this.scaleX;
		_baseScaleY = this.scaleY;
		scaleX = _baseScaleX;
		scaleY = _baseScaleY;

		UpdateEggCenterStatus(0);

		// roaming logic
		_targetX = 1;
		_targetY = 1;
		_sourceX = 1;
		_sourceY = 1;
		_elapsed = 0;
		// A zero duration makes the first EggBlobEnterFrameHandler call end a cycle at once,
		// snapping the blob to scale 1 and picking its first random target.
		_duration = 0;

		// position
		_pTargetX = 0;
		_pTargetY = 0;
		_pSourceX = 0;
		_pSourceY = 0;
		_pElapsed = 0;
		// As with scale, a zero duration makes the first frame snap the blob to offset 0,0 and
		// choose a random drift target.
		_pDuration = 0;

		// This comes before alpha = 0, because the overridden alpha setter also writes to _blob.
		_blob = Blob.AddComponent<EasyMonoBehaviour>();
		_blob.rotationRadians = UnityEngine.Random.Range(0, Mathf.PI/2); // 0~90 deg
		alpha = 0;
	}

	private void EggBlobEnterFrameHandler()
	{
		// Clamping to Time.maximumDeltaTime keeps a long frame hitch from jumping the wobble
		// forward.
		float elapsedSeconds = Mathf.Min( Time.maximumDeltaTime, Time.deltaTime );
		// scale roaming
		_elapsed += elapsedSeconds;
		// At the end of a cycle the blob snaps exactly to its target, then picks a new one: for
		// example X 1.05 gives Y 0.95, eased over 2 to 4 seconds.
		if(_elapsed >= _duration)
		{
			// completed one cycle
			// let make sure it's not off a little bit
			_blob.scaleX = _targetX;
			_blob.scaleY = _targetY;

			_sourceX = _blob.scaleX;
			_sourceY = _blob.scaleY;
			_targetX = UnityEngine.Random.Range(0.89f, 1.11f);
			_targetY = 2 - _targetX;
			_elapsed = 0;
			_duration = UnityEngine.Random.value *2 +2;
		} else
		{

			_blob.scaleX = Common.Transition(_elapsed, _sourceX, _targetX, _duration, Common.Transitions.EASE_IN_OUT);
			_blob.scaleY = Common.Transition(_elapsed, _sourceY, _targetY, _duration, Common.Transitions.EASE_IN_OUT);
		}

		// position roaming
		_pElapsed += elapsedSeconds;
		// Position works the same way as scale, with X and Y offsets chosen independently.
		if(_pElapsed >= _pDuration)
		{
			// completed one cycle
			_blob.x = _pTargetX;
			_blob.y = _pTargetY;
			_pSourceX = _blob.x;
			_pSourceY = _blob.y;
			_pTargetX = UnityEngine.Random.Range(-0.03f, 0.03f);
			_pTargetY = UnityEngine.Random.Range(-0.03f, 0.03f);
			_pElapsed = 0;
			_pDuration = UnityEngine.Random.value *2+2;
		} else
		{
			_blob.x = Common.Transition(_pElapsed, _pSourceX, _pTargetX, _pDuration, Common.Transitions.EASE_IN_OUT);
			_blob.y = Common.Transition(_pElapsed, _pSourceY, _pTargetY, _pDuration, Common.Transitions.EASE_IN_OUT);
		}
	}

	public void LaunchNewEgg(PondClass inPond, FishControlClass inParent1, FishControlClass inParent2)
	{
		transform.SetParent( PondClass.Obj.GetHolder(PondClass.eHolder.OtherFish).transform );

		this.z = 1;

		inPond.Egg = this;

		x = inPond.PondCameraTarget.x;
		y = inPond.PondCameraTarget.y;

		// Eggs launched without both parents sit 20 units below the camera target.
		if( inParent1 == null || inParent2 == null)
		{
			y -= 20;
		}


		// Both hatch modes reset the ring gauge to empty and pin it at the egg's position instead
		// of following the camera.
		if( _eggMode == EggMode.GAME_INTRO_SEQUENCE || _eggMode == EggMode.HATCH_TO_FISH )
		{
			PondClass.Obj.RingGauge.Value = 0;
			PondClass.Obj.RingGauge.Show( FullScreenCircularGaugeClass.GaugeType.HATCHING );
			PondClass.Obj.RingGauge.FollowCamera = false;
			PondClass.Obj.RingGauge.x = this.x;
			PondClass.Obj.RingGauge.y = this.y;
		}

		StartCoroutine(FadeIn_internal());
	}

	public GeneticsClass Genetics
	{
		get
		{
			return _pendingHatchlingsGenetics;
		}
	}

	/// <summary>
	/// Does nothing while the component is inactive; UI mode only wobbles.
	/// </summary>
	public void FrameUpdate()
	{
		if( !isActiveAndEnabled )
		{
			return;
		}

		// do things per egg when ticking
		
		// roaming
		EggBlobEnterFrameHandler();


		switch (_eggMode)
		{
		case EggMode.GAME_INTRO_SEQUENCE:
		case EggMode.HATCH_TO_FISH:
			// Uses the smaller of the unscaled and scaled frame time.
			EggToFishModeFrameUpdate(Mathf.Min(Time.unscaledDeltaTime, Time.deltaTime));
			break;
		case EggMode.INCUBATING:
			UpdateEggCenterStatus(_eggData.PercentageOfIncubationComplete);
			break;
		}
	}

	private void EggToFishModeFrameUpdate(float inElapsedSeconds)
	{
		// While the pond is paused, including during the retry alert, the timer stands still but
		// the sprite check still runs.
		if( !PondClass.Paused )
		{
			_eggToFishAnimationTime += inElapsedSeconds;
		}

		float animFactor = HatchingAnimationCompleteFactor;
		UpdateEggCenterStatus(animFactor);

		if(animFactor >= 1)
		{
			// Because && binds tighter than ||, the intro-sequence case takes this branch on every
			// frame where the factor is at least 1, whatever the value of _hatchRequestPrepared.
			if(!_hatchRequestPrepared && _pendingHatchlingsGenetics != null || _eggMode == EggMode.GAME_INTRO_SEQUENCE)
			{
				_hatchRequestPrepared = true;
				PondClass.Obj.CompleteEggToFishSequence();
			} else if(!_hatchRequestPrepared && _pendingHatchlingsGenetics == null && !_requestingRetry)
			{
				PondClass.Paused = true;
				_requestingRetry = true;

				ButtonSpecifier[] retryButton = {new ButtonSpecifier( Loc.T("Retry", "IDS_RETRY"), RetryEggHatchHandler, false, null)};
				AlertManager.ShowAlert(Loc.T("Cannot connect to game server. Please check your internet connection and retry.", "IDS_CONNECTION_RETRY"), 
				                       Loc.T("Connection failed", "IDS_CONNECTION_FAILED"), 
				                       AlertClass.Type.ALERT_INFO, 
				                       retryButton, 
				                       null);
			}
		}
	}

	/// <summary>
	/// Resetting the timer to 0 replays the whole hatch animation before genetics are checked
	/// again.
	/// </summary>
	private void RetryEggHatchHandler()
	{
		PondClass.Paused = false;
		_eggToFishAnimationTime = 0;
		_requestingRetry = false;
	}

	/// <summary>
	/// Picks the normal sprite below 0.75, glow below 0.95, else hatch; for example 0.8 gives glow.
	/// The sprite is only assigned when the choice changes.
	/// </summary>
	private void UpdateEggCenterStatus(float inCompletionFactor)
	{
		Sprite st;

		if(inCompletionFactor < 0.75)
		{
			st = _eggCenterNormal;
		} else if(inCompletionFactor < 0.95f)
		{
			st = _eggCenterGlow;
		} else
		{
			st = _eggCenterHatch;
		}

		if(st == _lastCenter)
		{
			return;
		}

		_lastCenter = st;
		SourceSprite = st;
	}

	/// <summary>
	/// Once stored, genetics let EggToFishModeFrameUpdate complete the sequence the next time the
	/// animation factor reaches 1.
	/// </summary>
	public void Hatch( GeneticsClass inGenetics )
	{
		_pendingHatchlingsGenetics = inGenetics;
	}



	/// <summary>
	/// Elapsed hatch time is divided by 10 seconds when the pond has no fish and by 8 otherwise;
	/// for example, 4 seconds with a fish gives 0.5.
	/// </summary>
	public float HatchingAnimationCompleteFactor
	{
		get
		{
			return _eggToFishAnimationTime / (PondClass.Obj.Fish == null ? 10 : 8);
		}
	}

	public int Id
	{
		get
		{
			return _eggData.Egid;
		}
	}

	public EggDataClass Data
	{
		get
		{
			return _eggData;
		}
	}

	public EggMode Mode
	{
		get
		{
			return _eggMode;
		}
	}

	public int EggCollectionEventType
	{
		get
		{
			return _eggCollectionEventType;
		}

		set
		{
			_eggCollectionEventType = value;
		}
	}

	public void FadeToDestroy()
	{
		StartCoroutine(FadeToDestroy_internal());
	}

	/// <summary>
	/// Setting alpha also sets it on the blob, so both parts fade together.
	/// </summary>
	public override float alpha
	{
		get
		{
			return base.alpha;
		}
		
		set
		{
			base.alpha = value;
			_blob.alpha = value;
		}
	}

	/// <summary>
	/// Fades alpha from 1 to 0 over 0.5 seconds of Time.time, then detaches the egg from its
	/// parent.
	/// </summary>
	private IEnumerator FadeToDestroy_internal()
	{
		float startTime = Time.time;
		float now = startTime;
		float duration = 0.5f;
		while (now - startTime < duration)
		{
			yield return 0;
			now = Time.time;
			float t = (now - startTime) / duration;
			alpha = 1 - t;
		}

		transform.SetParent( null );
	}

	/// <summary>
	/// Yields before the first update, so alpha stays 0 for a frame and then rises toward 1 over
	/// 0.5 seconds.
	/// </summary>
	private IEnumerator FadeIn_internal()
	{
		float startTime = Time.time;
		float now = startTime;
		float duration = 0.5f;
		while (now - startTime < duration)
		{
			yield return 0;
			now = Time.time;
			float t = (now - startTime) / duration;
			alpha = t;
		}
	}
}
