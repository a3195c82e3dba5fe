/*
 * Runs the ascension cutscene on the base timeline. Awake caches the pond, the pond screen and the
 * dragon image, hides itself and registers two timed events. StartCutscene quiets the player fish
 * and clears pond activity; the base FrameUpdate then fires the events, scaling the fish up at 0.1
 * seconds and, at 0.6 seconds, moving this object to the fish and activating it. Once this object
 * is parented into the pond environment, CameraTarget follows it, and the fish keeps updating
 * throughout.
 */
using UnityEngine;
using lib.utils;
using AssetBundles;

public class CutsceneAscensionClass : CutsceneBaseClass
{
	private PondClass _pond;
	private CutsceneAscensionClass _ascensionCutscene;
	private ScreenPondClass _pondUI;
	private DragonImageClass _dragonImageClass;
	private UnityEngine.UI.Image _dragonSkin;
	private UnityEngine.UI.Image _dragonSkinMask;

	[SerializeField]
	protected GameObject _dragonImageObj;

	private static float SCALE_UP_FISH_START_TIME = 0.1f;
	private static float SCALE_UP_FISH_DURATION = 2f;
	/// <summary>
	/// 0.6 seconds: half a second after the scale-up starts.
	/// </summary>
	private static float START_ANIMATION_TIME = SCALE_UP_FISH_START_TIME + 0.5f;
	private static float RESTORE_FISH_SCALE_TIME = START_ANIMATION_TIME + 8;

	private void Awake()
	{
		_pond = PondClass.Obj;
		_pondUI = (ScreenPondClass)GameController.Obj.screenNavigator.GetScreenReferenceByName("Pond");
		_ascensionCutscene = this;
		_dragonImageClass = _dragonImageObj.GetComponent<DragonImageClass>();
		_dragonSkin = _dragonImageClass.Pattern;
		_dragonSkinMask = _dragonImageClass.Base;
		_ascensionCutscene.gameObject.SetActive(false);

		// this is where we map the key animation point events to their functions
		RegisterCutsceneEvent(SCALE_UP_FISH_START_TIME, CutsceneEventScaleUpFish);
		RegisterCutsceneEvent(START_ANIMATION_TIME, CutsceneEventStartAnimation);
	}

	public override void Dispose()
	{
		base.Dispose();
		// The base clears the event list first; then the dragon image and this object are
		// destroyed.
		Destroy(_dragonImageClass.gameObject);
		_pond = null;
		Destroy(_ascensionCutscene.gameObject);

	}

	public override void StartCutscene(int inCurrentTick)
	{
		base.StartCutscene(inCurrentTick);
		_pond.Fish.SpeedGlowing = false;
		_pond.Fish.AgilityGlowing = false;
		_pond.StopWooingOrMating();
		PondClass.Obj.ClickTap.Hide();
		// Any egg is faded out before the fish swims upward.
		if (_pond.Egg != null) _pond.FadeToDestroyEgg();
		_pond.Fish.SwimUpward();
	}

	private void CutsceneEventScaleUpFish()
	{
		// Grows the fish to 1.2 scale over 2 seconds with ease-in.
		Tween tween = new Tween(_pond.Fish, SCALE_UP_FISH_DURATION, lib.utils.Common.Transitions.EASE_IN, true);
		tween.scaleTo(1.2f);
		tween.Activate();
	}

	private void CutsceneEventStartAnimation()
	{
		_ascensionCutscene.gameObject.SetActive(true);
		_ascensionCutscene.transform.parent = _pond.Environment.transform;
		GameObject fishCenter = _pond.Fish.transform.GetChild(0).gameObject;
		// Centres the cutscene on the fish's first child at z -200, then places the fish at the
		// same spot, 10 units lower in z.
		_ascensionCutscene.transform.position = new Vector3(fishCenter.transform.position.x, fishCenter.transform.position.y, -200f);
		_pond.Fish.transform.position = new Vector3(_ascensionCutscene.transform.position.x, _ascensionCutscene.transform.position.y, _ascensionCutscene.transform.position.z - 10f);
	}

	/// <summary>
	/// Fades the player fish to transparent over 0.3 seconds.
	/// </summary>
	private void CutsceneEventHideKoi()
	{
		float fadeTime = 0.3f;
		Tween hideFish = new Tween(_pond.Fish, fadeTime, lib.utils.Common.Transitions.LINEAR, true);
		hideFish.fadeTo(0f);
		hideFish.Activate();
	}

	/// <summary>
	/// Tints the dragon pattern with the spot colour and the base with the base colour, and loads
	/// the skin built from the pattern index via Common.ZeroPad. It then places the image on the
	/// pond screen at local (-8, -1) and fades it from 0 to 1 over half a second.
	/// </summary>
	private void CutsceneEventShowDragon()
	{
		GeneticsClass genetics = _pond.Fish.Genetics;
		Color colorBase = genetics.ColourBase;
		Color colorSpot = genetics.ColourSpot;

		_dragonImageObj.SetActive(true);
		_dragonSkin.color = colorSpot;
		_dragonSkin.sprite = AssetBundleManager.LoadAssetVariant<Sprite>("server_zkskins", "dragonSkin" + Common.ZeroPad(genetics.SkinPatternIndex, 2));
		_dragonSkinMask.color = colorBase;
		_dragonImageObj.transform.SetParent(_pondUI.transform);
		_dragonImageObj.transform.localPosition = new Vector2(-8f, -1f);
		_dragonImageClass.alpha = 0;
		float fadeTime = 0.5f;
		Tween showDragon = new Tween(_dragonImageClass, fadeTime, lib.utils.Common.Transitions.LINEAR, true);
		showDragon.fadeTo(1f);
		showDragon.Activate();
	}

	public override lib.utils.Vec2 CameraTarget
	{
		get
		{
			// Null until the start-animation event parents this object; otherwise it returns the
			// shared TempObjectsPool vector rather than a new one.
			if (_ascensionCutscene != null && _ascensionCutscene.transform.parent != null)
			{
				return TempObjectsPool._vector2.Set(_ascensionCutscene.transform.position.x, _ascensionCutscene.transform.position.y);
			}
			return null;
		}
	}

	public override bool AllowFishUpdate
	{
		get
		{
			// Unlike the base, this lets the fish keep updating during the cutscene.
			return true;
		}
	}

	public Sprite DragonTexture
	{
		get
		{
			return _dragonSkin.sprite;
		}
	}
}
