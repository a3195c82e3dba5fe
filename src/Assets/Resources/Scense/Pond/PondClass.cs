/*
 * Runs the pond gameplay scene through one instance stored in Obj. That instance owns the player
 * fish, an optional partner fish, baby fish, the egg, the mating wheel, the prey and treasure
 * managers, the camera viewport and the pond boundary. Outside code calls the static Initialise,
 * then StartGame (which loads sizes once), then SetPondActive, which runs Refresh before
 * OnPondActivated. FrameUpdate is driven from outside each frame and hands off to
 * FrameUpdate_Call, which advances everything with a pause-aware clock from GetCurrentTime and
 * runs a half-second tick for distance culling and tutorial hints. Crafting gems leads to a portal
 * proximity check, portal activation and pond expansion through WORLD_RADII; at the last portal
 * level it leads instead to an ascension cutscene followed by share and reward popups.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using lib.locale;
using lib.utils;
using lib.asset;
using lib.controls;
using UnityEngine.Events;




public class PondClass : MonoBehaviour
{

	/// <summary>
	/// Raised at the end of a non-resume Refresh, after the fish, managers, egg and gauges have
	/// been rebuilt.
	/// </summary>
	public static EventHandler PondResetEvent;
	/// <summary>
	/// Both pause events are raised by the Paused setter with Obj as sender, and only when the
	/// paused state actually changes.
	/// </summary>
	public static EventHandler PondPauseEvent;
	public static EventHandler PondUnpauseEvent;

	/// <summary>
	/// Each letter is appended to _debugFish1Sequence when Refresh or HatchInstantly assigns or
	/// clears _fish1 or brackets music start. Error reports carry the resulting string so the
	/// history of the player fish slot can be read back.
	/// </summary>
	private const char DEBUG_ASSIGN_FISH_MATE = 'm';
	private const char DEBUG_ASSIGN_FISH_PLAYER = 'p';
	private const char DEBUG_BEGIN_PLAY_AUDIO_ON_REFRESH = 'a';
	private const char DEBUG_END_PLAY_AUDIO_ON_REFRESH = 'e';
	private const char DEBUG_ASSIGN_FISH_NULL = 'n';
	private const char DEBUG_ASSIGN_FISH_NULL_HATCH_INSTANTLY = 'h';
	private string _debugFish1Sequence = String.Empty;

	public static bool TEST_ENVIRONMENT = false;

	/// <summary>
	/// Pond radius for each size step, indexed by PondSizeIndex from 0 to 7; each step adds 600. A
	/// portal level equal to the array length (8) is the ascension case in
	/// GemPortalActivateComplete.
	/// </summary>
	public static int[] WORLD_RADII = { 640, 1240, 1840, 2440, 3040, 3640, 4240, 4840 };

	[SerializeField]
	private EasyMonoBehaviour _environment;
	/// <summary>
	/// Layer parents handed out by GetHolder and assigned on the component in the scene.
	/// </summary>
	[SerializeField]
	private GameObject _symbolHolder;
	[SerializeField]
	private GameObject _rockHolder;
	[SerializeField]
	private GameObject _plantHolder;
	[SerializeField]
	private GameObject _flowerHolder;
	[SerializeField]
	private GameObject _treasureHolder;
	[SerializeField]
	private GameObject _bubbleHolder;
	[SerializeField]
	private GameObject _preyHolder;
	[SerializeField]
	private GameObject _middlePlantHolder;
	[SerializeField]
	private GameObject _otherFishHolder;
	[SerializeField]
	private GameObject _playerFishHolder;
	[SerializeField]
	private GameObject _stickiesHolder;
	[SerializeField]
	private GameObject _topPlantHolder;
	[SerializeField]
	private GameObject _clickTapHolder;

	/// <summary>
	/// Keys for GetHolder. Environment has no case there and yields null; the environment object is
	/// reached through the Environment property instead.
	/// </summary>
	public enum eHolder
	{
		Symbol,
		Rock,
		Plant,
		Flower,
		Treasure,
		Bubble,
		Prey,
		MiddlePlant,
		OtherFish,
		PlayerFish,
		Stickies,
		TopPlant,
		Environment
	}

	/// <summary>
	/// Set by the static Initialise. Methods such as GotoGemCraftingPopupHandler and
	/// TryShowClickTapElseHide reach the pond through it rather than through this.
	/// </summary>
	public static PondClass Obj;
	/// <summary>
	/// Holds a PlayerFishClass in normal play but a PartnerFishClass during the first-life intro.
	/// Much of the frame code picks its path by testing this runtime type, and the Fish property
	/// returns null in the intro case.
	/// </summary>
	private FishControlClass _fish1;
	/// <summary>
	/// Saved by OnPondDeactivated and compared in Refresh; a match with the current level is one of
	/// the conditions for resuming instead of rebuilding.
	/// </summary>
	private int _lastFishLevelInPond;
	private PartnerFishClass _fishPartner;
    /// <summary>
    /// Twenty z-order slots for baby fish: a baby placed in slot i gets z equal to minus i, and a
    /// slot is nulled when its baby is destroyed.
    /// </summary>
    private const int _babyFishZOrderCount = 20;
    private List<BabyFishClass> _babyFish = new List<BabyFishClass>();

	private BabyFishClass[] _babyFishZOrderArray = new BabyFishClass[_babyFishZOrderCount];

	/// <summary>
	/// Six-slot buffer created lazily in FrameUpdate_UpdateThePreyManagerAndEat. The prey manager
	/// fills it with prey caught this frame, and the pond empties it after feeding the fish.
	/// </summary>
	private List<PreyBaseClass> _eaten;
	/// <summary>
	/// Tutorial hint state. Each ...NeverEverClicked flag arms a timer whose start comes from
	/// GetCurrentTime, so paused time does not count. Each ..._Shown flag makes its riser or alert
	/// appear at most once. StartGame clears all of them.
	/// </summary>
	private bool _preyNeverEverClicked = false;
	private int _preyNeverEverClickedCount = 0;
	private int _preyNeverEverClickedStartMilliseconds = 0;
	private bool _levelUpNeverEverClicked = false;
	private int _levelUpNeverEverClickedStartMilliseconds = 0;
	private bool _gemsButtonNeverEverClicked = false;
	private bool _gemsButtonNeverClickedThisSession = true;
	private int _gemsButtonNeverEverClickedStartMilliseconds = 0;
	private bool _levelUpNeverEverClicked_RiserShown = false;
	private bool _levelUpNeverEverClicked_AlertShown = false;
	private bool _gemsButtonNeverEverClicked_RiserShown = false;
	private bool _gemsButtonNeverEverClicked_AlertShown = false;
	private bool _preyNeverEverClickedCount_Riser1Shown = false;
	private bool _preyNeverEverClickedCount_Riser2Shown = false;
	private bool _fid0NeverHadPartner = false;
	private bool _fid0NeverSpurnedOrMated = false;


	// This flag is set on touches, and is refreshed on every FrameUpdate. This means the flag is also true on FingerDrag update.
	private bool _pondTouchClickOrDrag;
	/// <summary>
	/// Looked up on the first Refresh; InfoPanelController reads through it, so that property needs
	/// Refresh to have run.
	/// </summary>
	private ScreenPondClass _pondUI;

	/// <summary>
	/// The first guarded error sets this, and every later null check stays silent, so a fault that
	/// recurs each frame is reported only once.
	/// </summary>
	private bool _repeatingErrorFound = false;
	private ClickTapClass _pondClickTap;
	private PreyManagerClass _preyManager;
	private TreasureManagerClass _treasureManager;
	private FloorTexturedClass _floorCircle;
	private WaterCausticClass _causticSprite;
	private PondViewportClass _pondCamera;
	private ScreenPondHeaderClass _header;
	[SerializeField]
	private PondBoundaryClass _pondBoundary;
	/// <summary>
	/// Both stay zero until StartGame copies the device size; isInitialised reads _w, and
	/// FrameUpdate does nothing while it is zero.
	/// </summary>
	private float _w;
	private float _h;
	/// <summary>
	/// Zero means no previous frame. FrameUpdate_Call then treats the current time as the last
	/// tick, so the first frame after a reset measures zero elapsed time.
	/// </summary>
	private int _lastUpdateTick;
	/// <summary>
	/// Time of the last PondTickHandler run, in the same pause-aware milliseconds as
	/// GetCurrentTime.
	/// </summary>
	private int _lastPondTimerTick;

	/// <summary>
	/// Frame count and summed frame time used once, at frame 500, to decide whether to lower the
	/// target frame rate.
	/// </summary>
	private int _numFramesElapsed;
	private float _totalMillisecondsElapsed;

	// True while the pond is being touched
	private bool _mouseButtonState;
	private MatingWheelClass _matingWheel;

	private EggClass _egg;
	private EggDataClass _eggToHatch;

	/// <summary>
	/// Static, so they are made once by the first StartGame and reused by every later game. Their
	/// callbacks are bound to the instance that created them.
	/// </summary>
	private static YieldEggAnimationClass _eggToFishAnimation = null;
	private static YieldEggAnimationClass _portalOpenAnimation = null;

	/// <summary>
	/// -1 means running; any other value is the moment the pause began, in milliseconds since game
	/// start. The accumulator totals all finished pauses, and GetCurrentTime subtracts it.
	/// </summary>
	private static int _lastPauseTime = 0;
	private static int _pauseTimeAccumulator = 0;

	private InfoPanelControllerClass _infoPanelController;

	private GemCraftingButtonControllerClass _gemButtonCraftingController;

	private FullScreenCircularGaugeClass _ringGauge;
	private DamageFrameClass _damageFrame;

	// Post game play events...
	private CutsceneBaseClass _activeCutscene;

	private Tween _portalOpenTween;

	public static bool AllowRewardVideoInfoPanel = true;

	/// <summary>
	/// Immutable triple of attribute, increase and duration in seconds, set only through its
	/// constructor.
	/// </summary>
	private struct PendingBoost
	{
		public readonly int Attribute;
		public readonly int Increase;
		public readonly int DurationSeconds;

		public PendingBoost(int inAttribute, int inIncrease, int inDurationSeconds)
		{
			Attribute = inAttribute;
			Increase = inIncrease;
			DurationSeconds = inDurationSeconds;
		}
	}

	private PreyBaseClass _preyTouched;
	// We check for the proximity to the gem portal till the player goes to the portal.
	private bool _gemPortalProximityCheckStarted = false;
	/// <summary>
	/// Decided at the top of each Refresh. When true, the existing fish, managers and babies are
	/// kept rather than rebuilt, and OnPondActivated leaves any partner fish in place.
	/// </summary>
	private bool _pondResumePlay = false;
	/// <summary>
	/// Non-null only while the pond boundary is scaling up. IsExpanding, WorldMoveLimit and
	/// OnPondDeactivated all test it.
	/// </summary>
	private Tween _pondExpandingTween;
	/// <summary>
	/// Zero means no reminder countdown is running; otherwise it holds the raw Common.getTimer
	/// value at which the countdown started.
	/// </summary>
	private int _goingToPortalReminderTime = 0;
	/// <summary>
	/// Once set, later eggs-full messages are suppressed unless the player has fewer than 10 dragon
	/// points.
	/// </summary>
	private bool _eggSlotsFullMessageDisplayed = false;
	private bool _shownStoreOfferInfoPanel = false;

	/// <summary>
	/// Scratch vector overwritten at each use in FrameUpdate_UpdateTheFish for swim targets and
	/// partner distance.
	/// </summary>
	private Vec2 _temp = new Vec2(0, 0);

	/// <summary>
	/// Last touch point in world coordinates. When the touch hits prey, it is replaced by the
	/// prey's position.
	/// </summary>
	private Point _lastMousePosition = new Point(0, 0);
	private Vector3 ScreenToWorldHelper = default(Vector3);
	private bool _loaded;

	[SerializeField]
	private Camera _mainSceneCamera;
	private EasyMonoBehaviour _mainUnityCamera;

	/// <summary>
	/// Set when ascension is due but a screen transition or popup is in the way; OnPondActivated
	/// starts the ascension and clears it.
	/// </summary>
	private bool _shouldResumeAscension;

	public PondClass() {}

	/// <summary>
	/// Must run before StartGame and SetPondActive, since they rely on Obj, the click tap and the
	/// initialised boundary. It stores the game start time as the pause moment, so Paused reads
	/// true from the start (unless that time is -1) until OnPondActivated unpauses. The four social
	/// handlers all go to SocialConnectionsCompleteHandler, which removes them once both services
	/// have stopped connecting.
	/// </summary>
	public static void Initialise(PondClass inPond)
	{
		Common.OutputAppendText("PondClass.cs::Initialise", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);
		Obj = inPond;
		_lastPauseTime = GameClass.Obj.GetGameStartTime();
		Obj._mainUnityCamera = Obj._mainSceneCamera.gameObject.AddComponent<EasyMonoBehaviour>();
		Obj._pondClickTap = Obj._clickTapHolder.GetComponentInChildren<ClickTapClass>();
		Obj._pondBoundary.Initialise();
		FacebookClass.Obj.FacebookConnectedHandler += Obj.SocialConnectionsCompleteHandler;
		FacebookClass.Obj.FacebookDisconnected += Obj.SocialConnectionsCompleteHandler;
		GameServicesClass.ServiceConnectedEvent += Obj.SocialConnectionsCompleteHandler;
		GameServicesClass.ServiceConnectionFailedEvent += Obj.SocialConnectionsCompleteHandler;
		
    }

	// <<Called by outside>>
	public void StartGame()
	{
		// Only the first call copies the device size and runs Load. Afterwards _w is nonzero, so
		// isInitialised is true and later calls skip this block.
		if (_w == 0)
		{
			_w = DeviceDetailsClass.Obj.InternalWidth;
			_h = DeviceDetailsClass.Obj.InternalHeight;
			Load();
		}
		// Created only when missing, so later games reuse the animations and their callbacks from
		// the first instance.
		if (_eggToFishAnimation == null)
		{
			_eggToFishAnimation = YieldEggAnimationClass.Make(EggToFishAnimationMidPoint,EggToFishAnimationCompleteCallback);
		}
		if (_portalOpenAnimation == null)
		{
			_portalOpenAnimation = YieldEggAnimationClass.Make(null, PortalOpenAnimationCompleteCallback);
		}
		// Leaves the navigation stack as MainMenu under Pond, so going back from the pond lands on
		// the main menu.
		GameController.Obj.screenNavigator.ResetStackToScreen("Pond");
		GameController.Obj.screenNavigator.RewriteStack(new[] { "MainMenu", "Pond" });

		AdsManager.Obj.OnVideoLoaded += RewardVideoLoadedHandler;
		AdsManager.Obj.OnVideoOpening += RewardVideoOpenedHandler;
		GameDataClass gameData = GameClass.Obj.GameData;
		GeneticsClass playerFish = gameData.CurrentPondFish;
		// For a brand-new player (first fish, no XP, only one fish), the reward-video info panel
		// is switched off; nothing in this class sets it back to true.
		if (playerFish.Fid == 1 && playerFish.Xp <= 0 && gameData.FishList.Count == 1)
		{
			AllowRewardVideoInfoPanel = false;
		}
		// Every game start clears the tutorial hint state; Refresh and the gem and level handlers
		// arm the hints again.
		_preyNeverEverClicked = false;
		_preyNeverEverClickedCount = 0;
		_preyNeverEverClickedStartMilliseconds = 0;
		_levelUpNeverEverClicked = false;
		_levelUpNeverEverClickedStartMilliseconds = 0;
		_gemsButtonNeverEverClicked = false;
		_gemsButtonNeverClickedThisSession = true;
		_gemsButtonNeverEverClickedStartMilliseconds = 0;
		_levelUpNeverEverClicked_RiserShown = false;
		_levelUpNeverEverClicked_AlertShown = false;
		_gemsButtonNeverEverClicked_RiserShown = false;
		_gemsButtonNeverEverClicked_AlertShown = false;
		_preyNeverEverClickedCount_Riser1Shown = false;
		_preyNeverEverClickedCount_Riser2Shown = false;

		// A non-empty DailyRewards string means rewards are pending; the popup is shown after half
		// a second.
		if (!string.IsNullOrEmpty(GameClass.Obj.GameData.DailyRewards))
		{
			CoroutineUtility.DelayCall(0.5f, ShowDailyPopup);
		}

		// If the store is already open, the promotion is tried now. Otherwise it waits for
		// StoreOpenEvent; removing before adding keeps one subscription even if StartGame runs
		// again first, and the handler removes itself when it fires.
		if (IAP.Obj.StoreOpen) {
			TryShowPromotionToPlayer();
		} else {
			IAP.Obj.StoreOpenEvent -= TryShowPromotionToPlayer;
			IAP.Obj.StoreOpenEvent += TryShowPromotionToPlayer;
		}
	}
	

	/// <summary>
	/// Called once from StartGame after _w and _h are set. It builds the viewport from those sizes,
	/// finds the floor and caustic children, hides the damage frame, and sets _loaded, which
	/// SetPondActive and FrameUpdate need before they do any work.
	/// </summary>
	public void Load()
	{
		Common.OutputAppendText("PondClass.cs::Load:Start", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);

		_damageFrame = DamageFrameClass.Obj;
		_damageFrame.alpha = 0.0f;
		_environment.name = "Environment";
		_pondCamera = new PondViewportClass(this, (int)_w, (int)_h);
		_floorCircle = gameObject.GetComponentInChildren<FloorTexturedClass>();
		_causticSprite = gameObject.GetComponentInChildren<WaterCausticClass>();
		_loaded = true;
		
		Common.OutputAppendText("PondClass.cs::Load:End", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);

	}

	/// <summary>
	/// Activation makes the object active first and then, once loaded, runs Refresh before
	/// OnPondActivated, as Refresh requires. An exception there is reported together with the fish
	/// debug sequence, and the pond stays active.
	/// </summary>
	public void SetPondActive(bool inActive)
	{

		if (inActive)
		{
			gameObject.SetActive(true);

			try
			{
				Common.OutputAppendText("PondClass.cs::OnEnable:Start", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);
				if (_loaded)
				{
					Refresh();
					OnPondActivated();
				}
				
				Common.OutputAppendText("PondClass.cs::OnEnable:End", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);

			}
			catch (Exception exception)
			{
				GameClass.HandleError("[catch PondClass::OnEnable] Error: " + exception.GetType() + ", " + exception.Message + " stack trace: " + exception.StackTrace + " debugFish: " + _debugFish1Sequence, true);
			}
		}
		else if (enabled)
		{
			// Deactivation happens only while the component is enabled. OnPondDeactivated runs
			// before the object goes inactive, so it can still read the fish and start its sound
			// fade.
			Common.OutputAppendText("PondClass.cs::OnDisable:Start", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);
			if (_loaded)
			{
				OnPondDeactivated();
			}
			gameObject.SetActive(false);
			Common.OutputAppendText("PondClass.cs::OnDisable:End", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);

		}
	}

	// <<Called by outside>> This is the equivalent of a reset... SHOULD BE SURE TO BE CALLED BEFORE OnPondActivated()
	public void Refresh()
	{

		// The first Refresh finds the pond screen and its controllers, hands this pond to the gem
		// button, and starts with the gem button, info panels and header hidden.
		if (_pondUI == null)
		{
			_pondUI = (ScreenPondClass)GameController.Obj.screenNavigator.GetScreenReferenceByName("Pond");
			_gemButtonCraftingController = _pondUI.GetComponentInChildren<GemCraftingButtonControllerClass>(true);
			_gemButtonCraftingController.Initialise(this);
			_gemButtonCraftingController.GameplayVisible = false;
			_infoPanelController = _pondUI.InfoPanelController;
			if (_infoPanelController != null)
			{
				_infoPanelController.UiVisible = false;
			}
			_header = _pondUI.header;
			_header.Hide(true);
		}
		Common.OutputAppendText("PondClass.cs::Refresh:Start", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);

		GeneticsClass _fishGenetics = GameClass.Obj.GameData.CurrentPondFish;


		// <<HACK>> IT SEEMS TOO DIFFICULT TO FIGURE OUT IF WE ARE RETURNING TO THE EXACT SAME PLAYING FISH...
		// INSTEAD WE SET A FLAG FROM LAST UPDATE. Potential Resume play if:
		//		* we have a fish...
		//		* the partially live level matches the level at which we last unloaded the pond
		_pondResumePlay = _fish1 != null && _fishGenetics != null && _fish1.Genetics == _fishGenetics && _fish1.Genetics.Level == _lastFishLevelInPond;

		int i;

		GameDataClass gameData = GameClass.Obj.GameData;

		// With fewer than eight eggs there is room again, so any eggs-full panel is taken down.
		if (gameData.EggList.Count < 8)
		{
			InfoPanelController.RemoveUniqueInfoPanel(typeof(InfoPanelEggsListFullClass));
		}

		if (_pondResumePlay)
		{
			// Resume path: the fish, managers and surviving babies stay. The header stays hidden
			// while a hatch is pending.
			Debug.Log("Refresh - resume");

			if (_eggToHatch != null)
			{
				_header.Hide(true);
			}
			else
			{
				_header.Show(false);
			}

			// Walks backwards so RemoveAt does not skip entries. A baby whose genetics is no
			// longer in FishList is released from its z slot and destroyed.
			for (i = _babyFish.Count - 1; i >= 0; i--)
			{
				// Destroy baby Fish which have become player Fish in the last session. baby Fish become player Fish at the end of baby fish hatching sequnces.
				if (!gameData.FishList.Contains(_babyFish[i].Genetics))
				{
					for (int slotsIndex = 0; slotsIndex < _babyFishZOrderCount; slotsIndex++)
					{
						if (_babyFishZOrderArray[slotsIndex] == _babyFish[i])
						{
							_babyFishZOrderArray[slotsIndex] = null;
							break;
						}
					}

					Destroy(_babyFish[i].gameObject);
					_babyFish.RemoveAt(i);
				}
			}

			if (_infoPanelController != null)
			{
				_infoPanelController.ResetAndClearFishSpecificPanels(false);
			}
		}
		else
		{
			
			// Fresh path. If no genetics was available on entry, it is read again after
			// UpdateCurrentFishIfNone has had a chance to choose one.
			gameData.UpdateCurrentFishIfNone();
			if (_fishGenetics == null)
			{
				_fishGenetics = gameData.CurrentPondFish;
			}

			_gemPortalProximityCheckStarted = false;
			// Any previous player fish or intro fish is destroyed before a new one is made, and
			// the portal proximity check is switched off until the gem state is read again.
			if (_fish1 != null)
			{
				Destroy(_fish1.gameObject);
				_fish1 = null;
				_debugFish1Sequence += DEBUG_ASSIGN_FISH_NULL;
			}

			// Initialise gems in genetics class. This will create the gems if they don't exist.
			_fishGenetics.Gems.LoadData();

			// True only for the very first session: the first fish, with zero XP, as the only fish
			// the player owns.
			bool isFirstLife = (_fishGenetics.Xp == 0 && gameData.FishList.Count == 1 && _fishGenetics.Fid == GeneticsClass.FID_FIRST_FISH);

			if (isFirstLife)
			{
				_header.Hide(true);

				Common.OutputAppendText("Refresh - start breeding sequence (the players first fish)", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);

				AudioClass.MusicPlay(5);

				// PondSizeIndex has to be changed before any heatup burn can occur... i.e. before fish is created.
				PondSizeIndex = 0;

				// Create 1 x Koi that represents the mates partner for the 1st breeding
				if (_fish1 == null)
				{
					// In the intro, _fish1 itself becomes a partner fish (id -1, angle PI,
					// coloured from the player's spot colour index), and a second partner (id -2,
					// angle 0, from the base colour index) is created to court it.
					GameObject fish1 = PrefabInstantiator.Obj.MakeKoi();
					_fish1 = fish1.AddComponent<PartnerFishClass>();
					_debugFish1Sequence += DEBUG_ASSIGN_FISH_MATE;
					((PartnerFishClass) _fish1).Initialise(GeneticsClass.MakeFirstParent(-1, _fishGenetics.ColourSpotIndex), Mathf.PI, -1);
				}
				if (_fishPartner == null)
				{
					GameObject fish2 = PrefabInstantiator.Obj.MakeKoi();
					_fishPartner = fish2.AddComponent<PartnerFishClass>();
					_fishPartner.Initialise(GeneticsClass.MakeFirstParent(-2, _fishGenetics.ColourBaseIndex), 0, -2);
				}
				// Armed so the first partner arrival and the first spurn or mating of fish 0 can
				// be tracked once.
				_fid0NeverHadPartner = true;
				_fid0NeverSpurnedOrMated = true;

				CoroutineUtility.DelayCall(0.6f, DelayCallZenMusicIntro);

				// Starts the first-prey hint, measured in tap frames and pause-aware time by
				// FrameUpdate_ProcessTouch.
				_preyNeverEverClicked = true;
				_preyNeverEverClickedCount = 0;
				_preyNeverEverClickedStartMilliseconds = GetCurrentTime();
			}
			else
			{
				// The 'a' and 'e' markers bracket the music start, so a failure between them shows
				// up in the debug sequence.
				_debugFish1Sequence += DEBUG_BEGIN_PLAY_AUDIO_ON_REFRESH;

				AudioClass.MusicPlay(0);

				Common.OutputAppendText("Refresh - fish entering the pond", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);

				_debugFish1Sequence += DEBUG_END_PLAY_AUDIO_ON_REFRESH;

				// Create PlayerFish Fish. P.S. _fish1 can also be Partner Fish, which is used as the starting fish
				if (_fishGenetics != null)
				{
					GameObject fish1 = PrefabInstantiator.Obj.MakeKoi();
					_fish1 = fish1.AddComponent<PlayerFishClass>();
					_debugFish1Sequence += DEBUG_ASSIGN_FISH_PLAYER;
					_fish1.Initialise(_fishGenetics, 0, 0, Mathf.PI/2);
				}
				else
				{
					GameClass.HandleError("PondClass::Refresh, Error inContext==null");
				}

				if (_eggToHatch != null)
				{
					_header.Hide(true);
				}
				else
				{
					_header.Show(false);
				}

				if (_infoPanelController != null)
				{
					_infoPanelController.UiVisible = true;
					_infoPanelController.ResetAndClearFishSpecificPanels(true);
				}

				// The pond size follows the portal progress. For example, PortalLevel 3 gives size
				// 3 if that portal is already open, and size 2 while it is still closed.
				if (_fish1.Genetics.Gems.PortalOpened)
				{
					PondSizeIndex = _fish1.Genetics.PortalLevel;
				}
				else
				{
					PondSizeIndex = _fish1.Genetics.PortalLevel - 1;
				}
			}

			// Reset decoration... initial condition is start of resume play...
			DecoratorManagerClass.Obj.PondStart();
			if (!isFirstLife)
			{
				// Outside the intro, the gem button state depends on whether a portal is crafted
				// or open. A crafted but unopened portal sends the gem orbs toward it and restarts
				// the proximity check.
				_gemButtonCraftingController.GameplayVisible = true;

				// Check if the gem portal has been crafted. If so, release the orbs to the gem portal from the fish
				bool gemPortalCrafted = _fish1.Genetics.Gems.PortalCrafted;
				bool gemPortalOpen = _fish1.Genetics.Gems.PortalOpened;
				if (gemPortalCrafted && !gemPortalOpen)
				{
					GemPortalCreated();
				}
				// start the proximity check
				_gemPortalProximityCheckStarted = (gemPortalCrafted && !gemPortalOpen);

				// hide gem crafting button, if gems have been crafted but the portal is not open yet.
				_gemButtonCraftingController.GameplayVisible = !gemPortalCrafted && !gemPortalOpen;

				// Show gem count on the gem button.
				_gemButtonCraftingController.CurrentFish = _fish1;
			}

			if (_ringGauge == null)
			{
				_ringGauge = ScreenPondClass.Obj.FullScreenCircularGauge;
			}

			// Per-life resets: the camera, a hidden click tap and fresh header gauges.
			PondCamera.RunTimeReset();

			ClickTap.Hide();

			_header.InitialiseGauges();

			// The old managers are disposed and new ones built, so the prey pool matches the
			// fish's portal level. The level falls back to 1 when the genetics or gems are
			// missing.
			if (_preyManager != null)
			{
				_preyManager.dispose();
			}
			if (_treasureManager != null)
			{
				_treasureManager.dispose();
			}

			_preyManager = new PreyManagerClass();
			
			int portalLevel = 1;
			if(_fish1 != null && _fish1.Genetics != null && _fish1.Genetics.Gems != null) 
			{
				portalLevel = _fish1.Genetics.Gems.PortalLevel;
			}
			_preyManager.UpdateAvailablePrey(portalLevel);

			_treasureManager = new TreasureManagerClass();
			if (isFirstLife)
			{
				TreasureManagerClass.Obj.SetStartingTreasure();
			}

			if (!isFirstLife)
			{
				_header.ShowGameName();
				_header.DelayedChoosePreyHint(3.0f);
			}

			// Every z slot is cleared and every baby destroyed; unlike the resume path, no baby
			// survives.
			for (i = 0; i < _babyFishZOrderCount; i += 1)
				_babyFishZOrderArray[i] = null;

			for (i = _babyFish.Count - 1; i >= 0; i -= 1)
				Destroy(_babyFish[i].gameObject);
			_babyFish.Clear();

			// Any prey still waiting in the eaten buffer is killed, and its slot emptied.
			if (_eaten != null)
			{
				for (i = _eaten.Count-1; i >= 0; i--)
				{
					if (_eaten[i] != null)
					{
						_eaten[i].Die();
						_eaten[i] = null;
					}
				}
			}

			if (_matingWheel != null)
			{
				_matingWheel.Dispose();
				_matingWheel = null;
			}
			
			// Zero forces the next frame to measure no elapsed time, instead of the whole gap
			// since the last session.
			_lastUpdateTick = 0;
			_mouseButtonState = false;
			_damageFrame.alpha = 0.0f;

			// Assigning through the Egg setter destroys the previous egg's GameObject.
			Egg = null;

			_preyTouched = null;

			// The portal-open animation and the ring gauge are hidden immediately, so nothing from
			// the last life stays on screen.
			if (_portalOpenAnimation != null)
				_portalOpenAnimation.gameObject.SetActive(false);

			_ringGauge.HideImmediately();

			if (PondResetEvent != null)
				PondResetEvent(this, EventArgs.Empty);
		}

		
		// Runs on both paths: a queued hatch plays once the pond is set up, and the field is
		// cleared so it plays only once.
		if (_eggToHatch != null)
		{
			PlayHatchEggSequence(_eggToHatch);
			_eggToHatch = null;
		}

		_goingToPortalReminderTime = 0;

		// A newly laid egg is launched in incubating mode and the new-egg popup shown. This egg is
		// kept in a local variable, not in Egg.
		if (gameData.NewEgg != null)
		{
			EggClass egg = PrefabInstantiator.Obj.MakeEggForScene().GetComponent<EggClass>();
			egg.scaleXY = 0.58f;
			egg.Initialise(gameData.NewEgg, EggClass.EggMode.INCUBATING);
			egg.LaunchNewEgg(this, null, null);
			((PopupNewEggClass)PopupManagerClass.Obj.GetPopup(typeof(PopupNewEggClass))).Show(0.401f);
		}

		Common.OutputAppendText("PondClass.cs::Refresh:End", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);


	}
	
	/// <summary>
	/// Deferred from StartGame through DelayCall.
	/// </summary>
	private void ShowDailyPopup()
	{
		((PopupDailyRewardsClass) GameController.Obj.GetPopup(typeof (PopupDailyRewardsClass))).Show(0.401f);
	}

	/// <summary>
	/// Waits until neither Facebook nor game services is still connecting, then removes all four
	/// subscriptions so the login check runs once.
	/// </summary>
	private void SocialConnectionsCompleteHandler(object sender, EventArgs e)
	{
		if (!FacebookClass.Obj.Connecting && !GameServicesClass.Connecting)
		{
			FacebookClass.Obj.FacebookConnectedHandler -= SocialConnectionsCompleteHandler;
			FacebookClass.Obj.FacebookDisconnected -= SocialConnectionsCompleteHandler;
			GameServicesClass.ServiceConnectedEvent -= SocialConnectionsCompleteHandler;
			GameServicesClass.ServiceConnectionFailedEvent -= SocialConnectionsCompleteHandler;
			CheckToShowLoginInfopanel();
		}
	}

	private void CheckToShowLoginInfopanel()
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		// Both times are in seconds, so oldEnough means the account was created more than one day
		// of server time ago.
		bool oldEnough = GameClass.Obj.ServerTimeNow - gameData.UserCreatedTime > TimeUtility.TIME_IN_ONE_DAY_IN_SECS;
		// The login panel appears only when neither service is linked on the server or connected
		// locally.
		if (oldEnough
			&&
			gameData.ServerFacebookUid == null
			&&
			gameData.ServerGameServicesUid == null
			&&
			FacebookClass.Obj != null && !FacebookClass.Obj.Connected
			&&
			String.IsNullOrEmpty(GameServicesClass.Id))
		{
			InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelAccountLoginClass), 3f);
		}
	}

	private void DelayCallZenMusicIntro()
	{
		AudioClass.Play("Zen_Music_Intro", 0, 0);
	}

	/// <summary>
	/// Unpauses only when no popup is open; otherwise the pond stays paused until some other code
	/// clears it.
	/// </summary>
	private void OnPondActivated() {
		if (Paused && PopupManagerClass.Obj.NumActivePopups == 0)
		{
			Paused = false;
		}

		// Only a real player fish gets a session and event subscriptions. OnPondDeactivated
		// removes the subscriptions, so activations and deactivations are expected to alternate.
		if (_fish1 is PlayerFishClass)
		{
			// Add an action to track game session
			if (_fish1.Genetics.Session == null || _fish1.Genetics.Session.IsCompleted)
			{
				// A new session starts when there is none or the previous one has completed.
				_fish1.Genetics.StartNewSession();
			}
			// Add event listeners
			_fish1.Genetics.EVENT_LEVEL_GAINED += LevelGainedEventHandler;
			_fish1.Genetics.EVENT_MID_LEVEL_GAINED += MidLevelGainedEventHandler;
			_fish1.Genetics.EVENT_XP_GAINED += XpGainedEventHandler;
			// On a fresh pond, a partner left over from the previous visit is spurned and removed.
			if (!_pondResumePlay && _fishPartner != null)
			{
				RemovePartnerFish();
			}
			_gemButtonCraftingController.CurrentFish = _fish1;

			// If the ascension was triggered when another cutscene was running or a screen was in transition, we resume it
			if (_shouldResumeAscension) {
				StartAscension();
				_shouldResumeAscension = false;
			}
		}
	}

	/// <summary>
	/// Pauses the clock, stops listening to the fish, and records its level so the next Refresh can
	/// tell whether to resume.
	/// </summary>
	private void OnPondDeactivated()
	{
		Paused = true;
		if (_fish1 != null && _fish1.Genetics != null)
		{
			// Remove event listeners
			_fish1.Genetics.EVENT_LEVEL_GAINED -= LevelGainedEventHandler;
			_fish1.Genetics.EVENT_MID_LEVEL_GAINED -= MidLevelGainedEventHandler;
			_fish1.Genetics.EVENT_XP_GAINED -= XpGainedEventHandler;

			// Update _lastFishLevelInPond
			_lastFishLevelInPond = _fish1.Genetics.Level;
		}

		TextRiser.DestroyAll();

		// An unfinished pond expansion is cut short and counted as done by stepping the size
		// index.
		if (_pondExpandingTween != null)
		{
			_pondExpandingTween.Deactivate();
			_pondExpandingTween = null;
			PondSizeIndex++;
		}

		// The fade runs on GameController because this object is about to become inactive, and
		// Unity stops coroutines on inactive objects.
		if (_damageFrame.Triggered) {
			GameController.Obj.StartCoroutine(FadeSFXRed(0.4f));
		}

		// If ascending, this rewards screen must clear up as well
		if (IsAscending) {
			AscensionCutsceneClose();
			GameController.Obj.GetPopup("Rewards").HideImmediate();
		}
	}

	/// <summary>
	/// Plays the damage sound at a falling volume each frame until it reaches zero. Example: alpha
	/// 0.5, duration 0.4 s and 20 ms frames lower the volume by 0.025 per frame, so it ends after
	/// about 20 frames.
	/// </summary>
	private IEnumerator FadeSFXRed(float inFadeDuration)
	{
		float initialVolume = _damageFrame.alpha;
		float volume = initialVolume;
		while (volume > 0.0f)
		{
			AudioClass.Play("Zen_SFX_Red", -1.0f, 0, volume);
			volume -= (Time.deltaTime/inFadeDuration)*initialVolume;
			yield return null;
		}
	}

	// <<Called by outside>>
	public void Initialise()
	{

		// Only writes start and end trace markers; the real setup is in the static Initialise,
		// StartGame and Load.
		Common.OutputAppendText("PondClass.cs::Initialise:Start", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);
		Common.OutputAppendText("PondClass.cs::Initialise:End", (uint)Common.TraceCodes.TRACE_1000_PERFORMANCE_TIME);
	}

	// <<Called by outside>>
	public void FrameUpdate()
	{

		// Does nothing until StartGame has set the size and the object is active. Without a loaded
		// pond or a fish, it reports the problem once.
		if (isActiveAndEnabled && isInitialised)
		{
		
			if (_loaded && _fish1 != null)
			{
				// In development builds exceptions escape to the caller; in release they are
				// caught and reported, once per failing frame.
				if (!DeviceDetailsClass.Obj.InReleaseMode)
				{
					FrameUpdate_Call();
				}
				else
				{
					try
					{
						FrameUpdate_Call();
					}
					catch (Exception exception)
					{
						GameClass.HandleError("[catch PondClass::FrameUpdate] Error " + exception.GetType() + ", " + exception.Message + ", " + exception.StackTrace);
					}
				}
			}
			else if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate Error found! " +
					"_loaded = " + _loaded + ", _fish1 = " + (_fish1 == null?"null":"not null") + " _debugFish1Sequence = "+_debugFish1Sequence);
			}
		}

	}

	/// <summary>
	/// True once StartGame has stored a nonzero width.
	/// </summary>
	public bool isInitialised
	{
		get { return _w != 0; }
	}

	// Static property
	public static bool Paused
	{
		// Paused is derived from _lastPauseTime, not a separate flag; -1 means running.
		get { return (_lastPauseTime != -1); }

		set
		{
			// Acts only on a change, so pausing twice does not move the pause start or play the
			// pause music again.
			if (Paused != value)
			{
				int nowTimer = Common.getTimer() - GameClass.Obj.GetGameStartTime();
				if (value)
				{
					// Start pause
					_lastPauseTime = nowTimer;
					AudioClass.MusicPlay(3);
					if (PondPauseEvent != null)
						PondPauseEvent(Obj, EventArgs.Empty);
				}
				else
				{
					// Unpause
					_pauseTimeAccumulator += (nowTimer - _lastPauseTime);
					_lastPauseTime = -1;
					AudioClass.MusicPlay(4);
					if (PondUnpauseEvent != null)
						PondUnpauseEvent(Obj, EventArgs.Empty);
				}
			}
		}
	}

	public int GetCurrentTime()
	{
		// Milliseconds since game start, minus all pause time. While paused, this returns the time
		// at the pause start. Example: accumulator 2000, pause started at 10000, now 15000 gives
		// 15000 - 2000 - 5000 = 8000. After unpausing at 15000, the accumulator is 7000 and the
		// time still reads 8000.
		int nowTimer = Common.getTimer() - GameClass.Obj.GetGameStartTime();

		if (Paused)
		{
			return nowTimer - _pauseTimeAccumulator - (nowTimer - _lastPauseTime);
		}
		
		return nowTimer - _pauseTimeAccumulator;
	}

	/// <summary>
	/// Maps a layer key to its serialized parent object; unmatched keys, including Environment,
	/// give null.
	/// </summary>
	public GameObject GetHolder(eHolder key)
	{
		switch (key)
		{
			case eHolder.Symbol:
				return _symbolHolder;
			case eHolder.Rock:
				return _rockHolder;
			case eHolder.Plant:
				return _plantHolder;
			case eHolder.Flower:
				return _flowerHolder;
			case eHolder.Treasure:
				return _treasureHolder;
			case eHolder.Bubble:
				return _bubbleHolder;
			case eHolder.Prey:
				return _preyHolder;
			case eHolder.MiddlePlant:
				return _middlePlantHolder;
			case eHolder.OtherFish:
				return _otherFishHolder;
			case eHolder.PlayerFish:
				return _playerFishHolder;
			case eHolder.Stickies:
				return _stickiesHolder;
			case eHolder.TopPlant:
				return _topPlantHolder;
			default:
				return null;
		}
	}

	public ClickTapClass ClickTap
	{
		get { return _pondClickTap; }
	}

	/// <summary>
	/// Returns false and creates nothing if an ascension is running, a partner already exists, or
	/// the partner's skin pattern is not in the asset bundle. Otherwise the new partner starts
	/// approaching the player fish.
	/// </summary>
	public bool TryAddPartnerFish(string inPartnerFishData, int inTriggerFid)
	{
		bool retVal = false;
		if (!IsAscending) {
			if (_fishPartner == null) {
				GeneticsClass partnerFishGenetics = new GeneticsClass();
				partnerFishGenetics.InitialiseFromString(inPartnerFishData);
				if (FishAnimationClass.DoesAssetBundleContainPattern(partnerFishGenetics.SkinPatternIndex)) {
					// The first-mate analytics event fires only for trigger fid 0, and only the
					// first time; the flag is cleared for any later partner.
					if (inTriggerFid == 0 && _fid0NeverHadPartner)
					{
						GameClass.Obj.AnalyticsTrackFTUE("fid0_firstMateAppears",null,GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
					}
					_fid0NeverHadPartner = false;
					GameObject fish2 = PrefabInstantiator.Obj.MakeKoi();
					_fishPartner = fish2.AddComponent<PartnerFishClass>();
					_fishPartner.Initialise(partnerFishGenetics, 0, inTriggerFid);
					retVal = true;
					_fishPartner.ChangeState(PartnerFishClass.eAPPROACH, _fish1);
				}
			}
		}

		return retVal;
	}
	
	/// <summary>
	/// With fewer than 10 dragon points, the eggs-full panel, sound and riser appear on every call;
	/// after that, only the first time for this pond instance.
	/// </summary>
	public void DoNotAddPartnerFishBecauseEggSlotsAreFull()
	{
		int dragonPoints = 0;
		if (GameClass.Obj != null && GameClass.Obj.GameData != null)
		{
			dragonPoints = GameClass.Obj.GameData.DragonPoints;
		}
		if (dragonPoints < 10 || !_eggSlotsFullMessageDisplayed)
		{
			InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelEggsListFullClass), 3);
			AudioClass.Play("Zen_UI_EggsFull", 0, 0);
			TextRiser.Display(Loc.T("No mate will come if your eggs list is full.", "IDS_TEXT_RISER_EGGS_LIST_FULL"));
			_eggSlotsFullMessageDisplayed = true;
		}

	}

	/// <summary>
	/// Expects a partner to exist. Unless mating has already begun, the partner is recorded as
	/// spurned for its trigger fid before it is destroyed.
	/// </summary>
	public void RemovePartnerFish()
	{
		if (!_fishPartner.MatingTriggered)
		{
			GameClass.Obj.SpurnPartnerFor(_fishPartner.TriggerFid);
		}
		_fishPartner.Spurned = true;
		_ringGauge.Hide(FullScreenCircularGaugeClass.GaugeType.WOOING);
		InfoPanelController.RemoveUniqueInfoPanel(typeof(InfoPanelEggsListFullClass));
		if (!IsAscending)
		{
			AudioClass.MusicPlay(9);
		}
		Destroy(_fishPartner.gameObject);
		_fishPartner = null;
	}

	/// <summary>
	/// Culls other fish that have drifted out of view. Each axis is tested separately against 1.2
	/// screen sizes from the camera centre; for a width of 1024, the limit is 1228.8 units.
	/// </summary>
	private void UpdateAllNonPlayerFishTick()
	{

		Vec2 position = _pondCamera.Center;

		float distanceX;
		float distanceY;

		// A partner that is still approaching, or one tied up in a mating wheel, is never culled.
		if (_fishPartner != null && _fishPartner.State != PartnerFishClass.eAPPROACH &&
		    _matingWheel == null)
		{
			distanceX = Mathf.Abs(position.x - _fishPartner.Position.x);
			distanceY = Mathf.Abs(position.y - _fishPartner.Position.y);

			if (distanceX > _w*1.2 || distanceY > _h*1.2)
			{
				RemovePartnerFish();
			}
		}

		// Walks backwards so RemoveAt is safe. A culled baby also gives up its z slot.
		for (int i = _babyFish.Count - 1; i >= 0; i--)
		{
			BabyFishClass baby = _babyFish[i];

			distanceX = Mathf.Abs(position.x - baby.Position.x);
			distanceY = Mathf.Abs(position.y - baby.Position.y);

			if (distanceX > _w*1.2 || distanceY > _h*1.2)
			{
				for (int slotsIndex = 0; slotsIndex < _babyFishZOrderCount; slotsIndex++)
				{
					if (_babyFishZOrderArray[slotsIndex] == baby)
					{
						_babyFishZOrderArray[slotsIndex] = null;
						break;
					}
				}

				_babyFish.RemoveAt(i);
				Destroy(baby.gameObject);
				baby = null;
			}
		}
	}

	/// <summary>
	/// Runs about every half second from FrameUpdate_Call. It updates prey only when a player fish
	/// exists, culls distant fish, and advances the hint timers.
	/// </summary>
	private void PondTickHandler()
	{
		// Prey Actions
		if (Fish != null)
		{
			_preyManager.UpdatePreyTick();
		}

		UpdateAllNonPlayerFishTick();

		// Level up and Gems didn't tap risers and alerts step by step
		int currentTime = GetCurrentTime();
		// The hints form one else-if chain, so at most one fires per tick, with level-up hints
		// first. Level-up: riser after 12 s, then a pausing alert after 25 s. Gem: riser after 35
		// s, alert after 45 s. Each alert also disarms its hint.
		if (_levelUpNeverEverClicked && (currentTime - _levelUpNeverEverClickedStartMilliseconds) > (12 * 1000)
		    && _levelUpNeverEverClicked_RiserShown == false)
		{
			TextRiser.Display(Loc.T("Tap the 'Level up' notification below.", "IDS_HINT_LEVEL_UP_1"));
			_levelUpNeverEverClicked_RiserShown = true;
		}
		else if (_levelUpNeverEverClicked && (currentTime - _levelUpNeverEverClickedStartMilliseconds) > (25 * 1000)
		         && _levelUpNeverEverClicked_AlertShown == false)
		{
			Paused = true;
			AlertManager.ShowAlertOk(
				Loc.T("By leveling up, you have earned new Ability points. Let's go spend them!", "IDS_HINT_LEVEL_UP_2"),
				Loc.T("Hint", "IDS_HINT"), AlertClass.Type.ALERT_INFO, GotoFishDetailScreenHandler);
			_levelUpNeverEverClicked_AlertShown = true;
			_levelUpNeverEverClicked = false;
		}
		else if (_gemsButtonNeverEverClicked && _gemsButtonNeverClickedThisSession
		         && (currentTime - _gemsButtonNeverEverClickedStartMilliseconds) > (35 * 1000)
		         && _gemsButtonNeverEverClicked_RiserShown == false)
		{
			TextRiser.Display(Loc.T("Tap the bouncing 'Gem' button below.", "IDS_HINT_GEM_CRAFTING_1"));
			_gemsButtonNeverEverClicked_RiserShown = true;
		}
		else if (_gemsButtonNeverEverClicked && _gemsButtonNeverClickedThisSession
		         && (currentTime - _gemsButtonNeverEverClickedStartMilliseconds) > (45 * 1000)
		         && _gemsButtonNeverEverClicked_AlertShown == false)
		{
			Paused = true;
			AlertManager.ShowAlertOk(
				Loc.T("You have eaten enough to craft a gem! Let's get crafting!", "IDS_HINT_GEM_CRAFTING_2"),
				Loc.T("Hint", "IDS_HINT"), AlertClass.Type.ALERT_INFO, GotoGemCraftingPopupHandler);
			_gemsButtonNeverEverClicked_AlertShown = true;
			_gemsButtonNeverEverClicked = false;
		}
	}

	/// <summary>
	/// Offers the reward-video info panel when a video is ready, unless StartGame switched it off
	/// for a brand-new player.
	/// </summary>
	private void RewardVideoLoadedHandler(object sender, EventArgs e)
	{
		if (AllowRewardVideoInfoPanel && GameClass.Obj.GameData.WantToWatchAnotherVideoAd)
		{
			InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelIncentivisedAdsClass), 3f);
		}
	}

	/// <summary>
	/// Once a video is opening, the offer panel is removed.
	/// </summary>
	private void RewardVideoOpenedHandler(object sender, EventArgs e)
	{
		InfoPanelController.RemoveUniqueInfoPanel(typeof(InfoPanelIncentivisedAdsClass));
	}

	/// <summary>
	/// OK callback of the level-up hint alert; it opens fish details just as tapping the panel
	/// would.
	/// </summary>
	public void GotoFishDetailScreenHandler() {
		LevelUpInfoPanelTouched();
		InfoPanelController.RemoveUniqueInfoPanel(typeof(InfoPanelLevelUpClass));
	}

	/// <summary>
	/// OK callback of the gem hint alert; it presses the gem button through the controller.
	/// </summary>
	private void GotoGemCraftingPopupHandler()
	{
		PondClass.Obj.GemCraftingButtonController.GemButtonTriggered();
	}

	/// <summary>
	/// Always marks gems as craftable. The gem hint timer starts only for the first fish at portal
	/// level 1 when the button is untouched this session.
	/// </summary>
	public void GemsNeedToBeCrafted(GemProgressDataClass inGemProgressData)
	{
		_gemButtonCraftingController.GemsNeedToBeCrafted = true;
		if (Fish.Genetics.Fid == GeneticsClass.FID_FIRST_FISH && !_gemsButtonNeverEverClicked &&
		    inGemProgressData.PortalLevel == 1 &&
		    _gemsButtonNeverClickedThisSession)
		{
			_gemsButtonNeverEverClicked = true;
			_gemsButtonNeverEverClickedStartMilliseconds = GetCurrentTime();
		}
	}

	/// <summary>
	/// Clears the gem hint for the rest of the session, since the player has found the button.
	/// </summary>
	public void GemButtonTriggered() {
		_gemsButtonNeverEverClicked = false;
		_gemsButtonNeverClickedThisSession = false;
	}

	/// <summary>
	/// Sets the fish as the context before pushing FishDetails, which means Fish must be a player
	/// fish here.
	/// </summary>
	public void LevelUpInfoPanelTouched() {
		_levelUpNeverEverClicked = false;
		GameClass.Obj.GameData.Context = Fish.Genetics;
		GameController.Obj.screenNavigator.Push("FishDetails");
	}

	public float Width
	{
		get { return _w; }
	}

	public float Height
	{
		get { return _h; }
	}

	public EasyMonoBehaviour Environment
	{
		get { return _environment; }
	}

	/// <summary>
	/// Null whenever _fish1 is an intro partner fish or missing.
	/// </summary>
	public PlayerFishClass Fish
	{
		get { return _fish1 as PlayerFishClass; }
	}

	/// <summary>
	/// Writes into the caller's vector instead of returning a new one.
	/// </summary>
	public void GetFishPosition(Vec2 outValue)
	{
		outValue.Set(_fish1.x, _fish1.y);
	}

	public GameObject MiddlePlantHolder
	{
		get { return _middlePlantHolder; }
	}

	public GameObject TopPlantHolder
	{
		get { return _topPlantHolder; }
	}

	public PartnerFishClass PartnerFish
	{
		get { return _fishPartner; }
	}

	public bool Fid0NeverSpurnedOrMated {
		get {
			return _fid0NeverSpurnedOrMated;
		} set {
			_fid0NeverSpurnedOrMated = value;
		}
	}

	/// <summary>
	/// Only one wheel at a time. In the intro it is centred on the origin; otherwise it sits
	/// halfway between the two fish. Example: fish at (100, 0) and partner at (300, 200) give (200,
	/// 100).
	/// </summary>
	public void MateWithMe(PartnerFishClass inPartnerFish)
	{

		if (_matingWheel == null)
		{
			if (_fish1 is PartnerFishClass)
			{
				_matingWheel = new MatingWheelClass(this, 0, 0, _fish1, inPartnerFish);
			}
			else
			{
				_header.Hide(false);

				AudioClass.MusicPlay(6);
				AudioClass.Play("Zen_Music_Mate", 0, 0);

				_matingWheel = new MatingWheelClass(this, (_fish1.x + inPartnerFish.x)/2, (_fish1.y + inPartnerFish.y)/2, _fish1, inPartnerFish);
			}
		}
	}
	
	/// <summary>
	/// Assigning Egg destroys any previous egg before the hatch-to-fish egg is launched.
	/// </summary>
	public void PlayHatchEggSequence(EggDataClass inEggData)
	{
		Egg = PrefabInstantiator.Obj.MakeEggForScene().GetComponent<EggClass>();
		Egg.scaleXY = 0.58f;
		Egg.Initialise(inEggData, EggClass.EggMode.HATCH_TO_FISH);
		Egg.LaunchNewEgg(this, null, null);
	}

	/// <summary>
	/// Eggs go through the mating wheel only while one exists and has not stopped; otherwise it
	/// returns false.
	/// </summary>
	public bool SpawnEggs(EggDataClass inEggData)
	{
		// Try to add in the eggs through the mating wheel
		bool success = false;
		if (_matingWheel != null && !_matingWheel.MatingStopped)
		{
			success = _matingWheel.SpawnEggs(inEggData);
		}

		return success;
	}

	/// <summary>
	/// Needs a current egg, whose id decides the branch. The genetics come from the argument or
	/// else from the egg, and nothing happens when both are null.
	/// </summary>
	public void HatchInstantly(GeneticsClass inHatchedFishGenetics = null)
	{
		Common.OutputAppendText("\n PondClass.as::HatchInstantly: Hatch:7:calling RegisterFishInCollection()", (uint)Common.TraceCodes.TRACE_800_KOI_AND_CELLS);

		GeneticsClass genetics = (inHatchedFishGenetics == null) ? _egg.Genetics : inHatchedFishGenetics;
		if (genetics == null)
			return;
		// A negative egg id is the intro egg. Both intro fish are replaced by a new player fish,
		// and OnPondActivated runs again to subscribe to the new fish.
		if (_egg.Id < 0)
		{
			// This is hatching the genetics used in the introduction (fun level 1, 2 & 3)
			if (_fishPartner != null)
			{
				Destroy(_fishPartner.gameObject);
			}
			_fishPartner = null;
			if (_fish1 != null)
			{
				Destroy(_fish1.gameObject);
			}
			_fish1 = null;
			_debugFish1Sequence += DEBUG_ASSIGN_FISH_NULL_HATCH_INSTANTLY;
			GameObject fish1 = PrefabInstantiator.Obj.MakeKoi();
			_fish1 = fish1.AddComponent<PlayerFishClass>();
			_debugFish1Sequence += DEBUG_ASSIGN_FISH_PLAYER;
			_fish1.Initialise(genetics, 0, 0, Mathf.PI/2);
			OnPondActivated();
			_gemButtonCraftingController.GameplayVisible = true;
		}
		else
		{
			// Any other egg becomes a baby fish at the egg's position.
			GameObject babyFishObject = PrefabInstantiator.Obj.MakeKoi();
			BabyFishClass baby = babyFishObject.AddComponent<BabyFishClass>();
			baby.Initialise(genetics, _egg.x, _egg.y, Mathf.PI/2);
			_babyFish.Add(baby);
			// Takes the first free z slot. Example: slots 0 and 1 taken gives z = -2. With all 20
			// slots taken, the baby keeps whatever z it had.
			for (int i = 0; i < _babyFishZOrderCount; i++)
			{
				if (_babyFishZOrderArray[i] == null)
				{
					_babyFishZOrderArray[i] = baby;
					baby.z = i*-1;
					break;
				}
			}

			if (_egg.EggCollectionEventType != 0)
			{
				baby.SetShowCollectionEvent(_egg.EggCollectionEventType);
			}
		}

		// The gauges are rebuilt for the fish now in play, and the egg object is destroyed through
		// the Egg setter.
		_header.InitialiseGauges();

		Egg = null;
	}

	/// <summary>
	/// Hands the genetics to the egg, then plays the egg-to-fish animation, whose midpoint calls
	/// HatchInstantly.
	/// </summary>
	public void HatchAnimationStart(GeneticsClass inHatchedFishGenetics)
	{
		_egg.Hatch(inHatchedFishGenetics);
		StartEggToFishAnimation();
	}

	public void CompleteEggToFishSequence()
	{
		// Reads the egg through Obj, so an egg must exist. An intro-sequence egg hatches into the
		// current pond fish; a hatch-to-fish egg just plays the animation; other modes do nothing.
		if (Obj.Egg.Mode == EggClass.EggMode.GAME_INTRO_SEQUENCE)
		{
			// This HatchAnimationStart() is required for the first time the player refreshes their own koi @ level 4+.
			HatchAnimationStart(GameClass.Obj.GameData.CurrentPondFish);
		}
		else if (Obj.Egg.Mode == EggClass.EggMode.HATCH_TO_FISH)
		{
			StartEggToFishAnimation();
		}
	}

	public void StopMating()
	{
		// An intro egg (negative id) skips the music change and the header.
		bool eggHasHatched = false;
		if (_egg != null && _egg.Id < 0)
		{
			// We are in the introduction phase
		}
		else
		{
			AudioClass.MusicPlay(7);
			eggHasHatched = true;
		}

		// An incubating egg shows the new-egg popup and keeps the wheel. In every other case the
		// wheel is disposed, and the header returns unless this was the intro.
		if (_egg != null && _egg.Mode == EggClass.EggMode.INCUBATING)
		{
			PopupNewEggClass newEggPopup = (PopupNewEggClass) GameController.Obj.GetPopup(typeof(PopupNewEggClass));
			newEggPopup.Show(0.401f);
		}
		else
		{
			if (eggHasHatched)
			{
				_header.Show(false);
			}

			if (_matingWheel != null)
			{
				_matingWheel.Dispose();
				_matingWheel = null;
			}
		}
	}

	/// <summary>
	/// Removes the wheel and snaps the camera, Unity camera, floor and caustics to the new target
	/// with zero elapsed time, skipping the usual easing.
	/// </summary>
	public void DestroyMatingWheelAndPositionPond()
	{
		if (_matingWheel != null)
		{
			_matingWheel.Dispose();
			_matingWheel = null;
			_pondCamera.Center.Copy(PondCameraTarget);
			Vec2 center = _pondCamera.Center;
			_mainUnityCamera.SetXY(center.x, center.y);
			_floorCircle.FrameUpdate(0, 0);
			_causticSprite.FrameUpdate(0, 0);
		}
	}

	public bool IsMating
	{
		get
		{
			// A wheel that has stopped but is not yet disposed does not count as mating.
			return _matingWheel != null && !_matingWheel.MatingStopped;
		}
	}

	public Vec2 PondCameraTarget
	{
		// The intro looks at the origin, an active mating wheel at its centre, and normal play at
		// the player fish. The origin comes from a shared pooled vector.
		get { return (_fish1 is PartnerFishClass) ? TempObjectsPool._vector2.Set(0, 0) : (_matingWheel == null) ? _fish1.Position : _matingWheel.Position; }
	}

	public PondViewportClass PondCamera
	{
		get { return _pondCamera; }
	}

	public EggClass Egg
	{
		get { return _egg; }

		set
		{
			// Setting the same egg again is ignored, so it is not destroyed. Any other assignment,
			// including null, destroys the old egg's GameObject.
			if (value == _egg)
				return;
			if (_egg != null)
			{
				Destroy(_egg.gameObject);
			}
			_egg = value;
		}
	}

	public EggDataClass EggToHatch
	{
		// Only stored here; the next Refresh plays the hatch and clears it.
		set { _eggToHatch = value; }
	}

	public bool IsAscending
	{
		get
		{
			// True only while the active cutscene is an ascension; AscensionCutsceneClose clears
			// it.
			return (_activeCutscene != null && _activeCutscene is CutsceneAscensionClass);
		}
	}
	
	



	////////////////////////////////////////////////////////////////////////
	///////////////////////// FRAME UPDATE /////////////////////////////////
	////////////////////////////////////////////////////////////////////////
	private void FrameUpdate_Call()
	{
		// Per-frame driver. Orbs, timing and touch run first; if no time has passed it stops
		// there; otherwise the cutscene, fish, damage frame, egg, babies, portal check,
		// half-second tick, prey, camera, floor, caustics, gauge, decorations and treasure follow
		// in that order.
		if (GameClass.Obj == null)
		{
			if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate_Call Error GameClass.Obj == null");
			}
			return;
		}

		// Orbs update on every frame, even when paused or when no time has passed.
		OrbClass.FrameUpdate();

		// Calculate the elapsed time.
		int now = GetCurrentTime();
		// A zero tick means a fresh start, so the first frame measures 0 ms.
		if (_lastUpdateTick == 0)
		{
			_lastUpdateTick = now;
		}
		float milliSecondsElapsed = now - _lastUpdateTick;
		float elapsedSeconds = milliSecondsElapsed/1000;
		
		_totalMillisecondsElapsed += milliSecondsElapsed;
		_lastUpdateTick = now;
		
		// Done once, at frame 500. Example: 8000 ms over 500 frames averages 16 ms, which is under
		// 33, so the target rate is set to 30.
		_numFramesElapsed += 1;
		if (_numFramesElapsed == 500)
		{
			float averageMillisecondsFrame = _totalMillisecondsElapsed/500;
			if (averageMillisecondsFrame < 33) // Can only achive 30 FPS on mobile
			{
				Application.targetFrameRate = 30;
			}
		}

		
		// Touch input is read only while running, but before the zero-elapsed early return, so a
		// tap registers even on a frame with no time step.
		if (!Paused)
		{
			FrameUpdate_DetectTouch();

			// All drags of mouse will be processed as long as there is an environment for user to touch
			if (_environment != null && _pondTouchClickOrDrag)
			{
				FrameUpdate_ProcessTouch();
			}
		}

		// Captured before the cutscene update, so the fish, damage frame, egg and prey steps all
		// use one value this frame. While paused, GetCurrentTime stands still and elapsed is zero,
		// so nothing below runs.
		bool ascending = IsAscending;

		// Nothing more to update when no time has elapsed
		if (milliSecondsElapsed == 0)
			return;

		if (_activeCutscene != null)
		{
			// The cutscene receives seconds; the fish and managers below receive elapsedSeconds as
			// well.
			_activeCutscene.FrameUpdate(milliSecondsElapsed / 1000, now);
		}

		

		FrameUpdate_UpdateTheFish(elapsedSeconds, now);
		FrameUpdate_UpdateTheDamageFrame(ascending);
		if (!ascending)
		{
			// Egg may developed... if that the case, it's animated
			if (_egg != null && _egg.isActiveAndEnabled)
			{
				// The ring gauge shows how far the hatching animation has progressed.
				_egg.FrameUpdate();

				if (_ringGauge != null)
				{
					_ringGauge.Value = _egg.HatchingAnimationCompleteFactor;
				}
			}

			// update all baby fishes
			foreach (BabyFishClass baby in _babyFish)
			{
				// A null baby ends the loop early, and the error is reported once.
				if (baby == null)
				{
					if (!_repeatingErrorFound)
					{
						_repeatingErrorFound = true;
						GameClass.HandleError("PondClass::FrameUpdate_Call Error baby == null");
					}
					break;
				}

				baby.RemoteFrameUpdate(elapsedSeconds, now, null);
			}
		}

		if (_gemPortalProximityCheckStarted)
		{
			FrameUpdate_CheckPortalProximity();
		}

		// Update tick once every 0.5s
		if (now > _lastPondTimerTick + 500)
		{
			// The tick runs only when more than 500 ms have passed. Example: last tick 1000, now
			// 1501 runs; now 1500 does not.
			_lastPondTimerTick = now;
			PondTickHandler();
		}

		if (!ascending)
		{

			// Prey, eating and click-tap prey tracking pause during ascension.
			FrameUpdate_UpdateThePreyManagerAndEat(elapsedSeconds, now);

			// While a touched prey is alive, the click-tap marker follows it each frame.
			if (ClickTap != null && _preyTouched != null && !_preyTouched.IsDead)
			{
				ClickTap.x = _preyTouched.x;
				ClickTap.y = _preyTouched.y;
			}
		}

		ClickTap.FrameUpdate(GetCurrentTime());

		// The viewport eases toward PondCameraTarget, and the Unity camera is moved to the
		// viewport centre.
		_pondCamera.FrameUpdate(PondCameraTarget, elapsedSeconds);
		Vec2 position = _pondCamera.Center;
		_mainUnityCamera.SetXY(position.x, position.y);

		if (_floorCircle == null)
		{
			if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate_Call Error _floorCircle == null");
			}
		}
		else
		{
			_floorCircle.FrameUpdate(elapsedSeconds, now);
		}
		if (_causticSprite == null)
		{
			if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate_Call Error _causticSprite == null");
			}
		}
		else
		{
			_causticSprite.FrameUpdate(elapsedSeconds, now);
		}
		if (_ringGauge == null)
		{
			if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate_Call Error _ringGauge 4 == null");
			}
		}
		else
		{
			if (_ringGauge.isActiveAndEnabled)
			{
				// A camera-following gauge sits at the origin. Otherwise it is placed over the
				// egg, offset by the main camera position.
				if (_ringGauge.FollowCamera)
				{
					_ringGauge.x = 0;
					_ringGauge.y = 0;
				}
				else if (_egg != null)
				{
					_ringGauge.x = _egg.x - Camera.main.transform.localPosition.x;
					_ringGauge.y = _egg.y - Camera.main.transform.localPosition.y;
				}
			}
			_ringGauge.FrameUpdate();
		}

		if (DecoratorManagerClass.Obj == null)
		{
			if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate_Call Error DecoratorManagerClass.Obj == null");
			}
		}
		else
		{
			// Decorations get the player fish position, or the origin when there is no player
			// fish, for example in the intro.
			DecoratorManagerClass.Obj.PondUpdate(elapsedSeconds, now, (Fish == null) ? TempObjectsPool._vector2.Set(0, 0) : Fish.Position);
		}

		if (_treasureManager == null)
		{
			if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate_Call Error _treasureManager == null");
			}
		}
		else
		{
			_treasureManager.FrameUpdate(elapsedSeconds, now);
		}
	}


	/// <summary>
	/// Hides the marker when the pond screen is not active, there is no player fish, mating is
	/// underway, or an alert is open; otherwise it shows the marker at the given point.
	/// </summary>
	public void TryShowClickTapElseHide(float inX, float inY)
	{
		if ((GameController.Obj.screenNavigator.activeScreen as ScreenPondClass) == null
			|| Obj.Fish == null
			|| Obj.IsMating
			|| GameController.Obj.AlertCanvas.transform.childCount > 0)
		{
			ClickTap.Hide();
		}
		else
		{
			ClickTap.Show(inX, inY);
		}
	}

	/// <summary>
	/// The flag turns on only on the frame a mouse press or first touch begins while no Button is
	/// selected. It stays on while held, because it clears only when nothing is pressed.
	/// _mouseButtonState mirrors it.
	/// </summary>
	public void FrameUpdate_DetectTouch()
	{
		if (Input.touchCount == 0 && !Input.GetMouseButton(0))
		{
			// Touch has ended, or not touched
			_pondTouchClickOrDrag = false;
		}
		else
		{
			// Checking currentSelectedGameObject for a Button keeps taps on UI buttons from
			// steering the fish.
			if ((Input.GetMouseButtonDown(0) && (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject.GetComponent<Button>() == null )) ||
						(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began && (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject.GetComponent<Button>() == null )))
			{
				_pondTouchClickOrDrag = true;
			}
			ScreenToWorldHelper.Set(Input.mousePosition.x, Input.mousePosition.y, 0);
		}
		_mouseButtonState = _pondTouchClickOrDrag;
	}

	/// <summary>
	/// Called on every frame the flag is on, so a drag keeps retargeting. The screen point is
	/// turned into world space through the main camera, then tested against prey.
	/// </summary>
	public void FrameUpdate_ProcessTouch() {


		ScreenToWorldHelper.Set(Input.mousePosition.x, Input.mousePosition.y, 0);
		Vector3 worldMousePoint = Camera.main.ScreenToWorldPoint(ScreenToWorldHelper);
		_lastMousePosition.x = worldMousePoint.x;
		_lastMousePosition.y = worldMousePoint.y;

		// Prey detection
		if (_preyManager == null)
		{
			if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate_Call Error _preyManager == null");
			}
			_preyTouched = null;
		}
		else
		{
			_preyTouched = _preyManager.IsTapOnPrey(_lastMousePosition);
		}

		// Counts frames spent touching without hitting prey, not separate taps.
		if (_preyNeverEverClicked)
		{
			if (_preyTouched)
			{
				_preyNeverEverClicked = false;
				GameClass.Obj.AnalyticsTrackFTUE("tap_first_prey", null, GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
			}
			else
			{
				_preyNeverEverClickedCount++;
				int currentTime = GetCurrentTime();
				// First riser: more than 20 misses (the value of _babyFishZOrderCount) and 35 s.
				// Second riser: more than 30 misses and 60 s; it also ends the hint. Each riser
				// shows once.
				if (_preyNeverEverClickedCount > _babyFishZOrderCount && (currentTime - _preyNeverEverClickedStartMilliseconds) > (35 * 1000) && _preyNeverEverClickedCount_Riser1Shown == false)
				{
					TextRiser.Display(Loc.T("Tap once on a prey to chase them", "IDS_HINT_TAP_PREY_1"));
					_preyNeverEverClickedCount_Riser1Shown = true;
				}
				else if (_preyNeverEverClickedCount > 30 && (currentTime - _preyNeverEverClickedStartMilliseconds) > (60 * 1000) && _preyNeverEverClickedCount_Riser2Shown == false)
				{
					TextRiser.Display(Loc.T("Try tapping once on a prey to chase them", "IDS_HINT_TAP_PREY_2"));
					_preyNeverEverClickedCount_Riser2Shown = true;
					_preyNeverEverClicked = false;
				}
			}
		}

		// A prey hit moves the target onto the prey itself.
		if (_preyTouched)
		{
			_lastMousePosition.setTo(_preyTouched.x, _preyTouched.y);
		}

		// While paused the marker is hidden; otherwise TryShowClickTapElseHide decides.
		if (Paused) {

			ClickTap.Hide();

		}
		else {
			// Create the ClickTap using the touch or prey x & y
			TryShowClickTapElseHide(_lastMousePosition.x, _lastMousePosition.y);
		}
	}


	/// <summary>
	/// A cutscene that forbids fish updates stops everything here. An active mating wheel drives
	/// both fish instead of the fish updating themselves.
	/// </summary>
	private void FrameUpdate_UpdateTheFish(float elapsedSeconds, int ticks)
	{

		if (_activeCutscene != null && !_activeCutscene.AllowFishUpdate)
		{
			return;
		}
		
		if (_matingWheel != null && !_matingWheel.MatingStopped)
		{
			_matingWheel.FrameUpdate(elapsedSeconds, ticks);
		}
		else if (_fish1 == null)
		{
			if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate_Call Error _fish1 == null, _debugFish1Sequence = "
						+_debugFish1Sequence);
			}
		}
		else
		{
			// Intro: with no egg, both partner fish swim toward the origin; once an egg exists
			// they update without a target.
			if (_fish1 is PartnerFishClass)
			{
				if (_egg == null)
				{
					_temp.Set(0, 0);
					((PartnerFishClass) _fish1).RemoteFrameUpdate(elapsedSeconds, ticks, _temp);

					_temp.Set(0, 0);

					if (_fishPartner == null)
					{
						if (!_repeatingErrorFound)
						{
							_repeatingErrorFound = true;
							GameClass.HandleError("PondClass::FrameUpdate_Call Error _fishPartner == null");
						}
					}
					else
					{
						_fishPartner.RemoteFrameUpdate(elapsedSeconds, ticks, _temp);
					}
				}
				else
				{
					PartnerFishClass _fish1PartnerFishClass = _fish1 as PartnerFishClass;
					if (_fish1PartnerFishClass == null)
					{
						if (!_repeatingErrorFound)
						{
							_repeatingErrorFound = true;
							GameClass.HandleError("PondClass::FrameUpdate_Call Error partner1 == null");
						}
					}
					else
					{
						_fish1PartnerFishClass.RemoteFrameUpdate(elapsedSeconds, ticks);
					}
					if (_fishPartner != null)
					{
						_fishPartner.RemoteFrameUpdate(elapsedSeconds, ticks);
					}
				}
			}
			else
			{
				// The player fish steers toward the visible click tap, or gets no target, along
				// with the press state and any touched prey.
				Vec2 target = null;
				if (ClickTap != null && ClickTap.isActiveAndEnabled)
				{
					target = _temp.Set(ClickTap.x, ClickTap.y);
				}
				
				if (Fish == null)
				{
					if (!_repeatingErrorFound)
					{
						_repeatingErrorFound = true;
						GameClass.HandleError("PondClass::FrameUpdate_Call Error _fish1 as PlayerFish == null");
					}
				}
				else
				{
					Fish.FrameUpdate(elapsedSeconds, ticks, _mouseButtonState, target, _preyTouched);
				}

				// Update the partner fish if
				//		* partner is displaying the heart...
				//		* or the partner is swimming behind your active fish.
				if (_fishPartner != null)
				{
					// An approaching partner that comes within 50 units of the player fish
					// switches to fleeing.
					if (_fishPartner.State == PartnerFishClass.eAPPROACH && _temp.Copy(_fish1.Position).Subtract(_fishPartner.Position).length < 50)
					{
						_fishPartner.ChangeState(PartnerFishClass.eFLEE, null);
					}
					// The partner follows at 93% of the average of the fish's speed and speed
					// stat. Example: speed 4 and stat 6 give 5 × 0.93 = 4.65.
					_fishPartner.RemoteFrameUpdate(elapsedSeconds, ticks, null, false, (_fish1.Speed + _fish1.Genetics.SpeedStat) / 2f*0.93f);
				}
			}
		}
	}
	/// <summary>
	/// Steps are per frame, not per second. During ascension the frame fades 0.05 per frame and the
	/// sound stops at zero. Otherwise a triggered frame rises 0.025 per frame until it reaches at
	/// least 0.5, and an untriggered one falls 0.025 per frame; the sound volume follows alpha.
	/// </summary>
	private void FrameUpdate_UpdateTheDamageFrame(bool ascending)
	{
		if (ascending)
		{
			if (_damageFrame == null)
			{
				if (!_repeatingErrorFound)
				{
					_repeatingErrorFound = true;
					GameClass.HandleError("PondClass::FrameUpdate_Call Error _damageFrame == null");
				}
			}
			else
			{
				if (_damageFrame.alpha > 0.0f)
				{
					_damageFrame.alpha -= 0.05f;
				}
				if (_damageFrame.alpha <= 0.0f)
				{
					_damageFrame.alpha = 0;
					AudioClass.StopSound("Zen_SFX_Red");
				}
			}
			return;
		}
	
		if (_damageFrame == null)
		{
			if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate_Call Error _damageFrame 2 == null");
			}
		}
		else if (_damageFrame.Triggered)
		{
			// Quick fade in
			if (_damageFrame.alpha < 0.5f)
			{
				_damageFrame.alpha += 0.025f;
			}

			AudioClass.Play("Zen_SFX_Red", -1.0f, Int32.MaxValue, _damageFrame.alpha);
		}
		else
		{
			// Slow fade back out
			if (_damageFrame.alpha > 0.0f)
			{
				_damageFrame.alpha -= 0.025f;
				if (_damageFrame.alpha <= 0.0f)
				{
					_damageFrame.alpha = 0;
					AudioClass.StopSound("Zen_SFX_Red");
				}
				else
				{
					AudioClass.Play("Zen_SFX_Red", -1.0f, Int32.MaxValue, _damageFrame.alpha);
				}
			}
		}
	}

	/// <summary>
	/// GemPortalActivateCheck is called first and may itself start the activation. Otherwise the
	/// countdown runs while the click tap is more than 5 units from the newest portal on either
	/// axis. After 5000 ms of unpaused-clock time, the go-to-portal panel appears and the countdown
	/// restarts.
	/// </summary>
	private void FrameUpdate_CheckPortalProximity()
	{
		if (!GemPortalActivateCheck() && DecoratorManagerClass.Obj != null
			&& InfoPanelController.GetFirstInfoPanelOfType(typeof(InfoPanelExpandPondClass)) == null)
		{
			// Uses the last symbol in the list, while GemPortalActivateCheck uses the symbol at
			// _pondSizeIndex.
			DecorationPondSymbolClass portal = DecoratorManagerClass.Obj.Symbols[DecoratorManagerClass.Obj.Symbols.Count-1];
			if (ClickTap == null || portal != null && (Mathf.Abs(ClickTap.x - portal.x) > 5 || Mathf.Abs(ClickTap.y - portal.y) > 5))
			{
				if (_goingToPortalReminderTime == 0)
				{
					_goingToPortalReminderTime = Common.getTimer();
				}
				// After 5 seconds, show info panel no matter what
				else if (Common.getTimer() > _goingToPortalReminderTime + 5000)
				{
					AudioClass.Play("Zen_UI_GoPortal", 0, 0);
					InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelExpandPondClass), 3f);
					_goingToPortalReminderTime = 0;
				}

			}
		}
	}


	/// <summary>
	/// The buffer is created on first use with six null slots. The prey manager writes caught prey
	/// into it, and each caught prey is fed to the fish.
	/// </summary>
	private void FrameUpdate_UpdateThePreyManagerAndEat(float elapsedSeconds, int ticks)
	{
		if (_eaten == null)
		{
			_eaten = new List<PreyBaseClass>(6);
			for (int i = 5; i >= 0; i--)
			{
				_eaten.Add(null);
			}
		}

		if (_preyManager == null)
		{
			if (!_repeatingErrorFound)
			{
				_repeatingErrorFound = true;
				GameClass.HandleError("PondClass::FrameUpdate_Call Error _preyManager == null");
			}
		}
		else
		{
			_preyManager.FrameUpdate(elapsedSeconds, ticks, _fish1 as PlayerFishClass, _eaten);
		}

		// Slot 0 decides whether anything was eaten this frame. Random.Range with int bounds
		// excludes the upper bound, so one of six sounds, named 1 to 6, plays. Each caught prey
		// releases the click tap if it was the target, feeds the fish, and frees its slot.
		if (_eaten[0] != null)
		{
			// NOTE: Sounds 1 - 6
			AudioClass.Play((UnityEngine.Random.Range(1, 7)).ToString(), 0, 0);

			for (int i = 5; i >= 0; i--)
			{
				if (_eaten[i] != null)
				{
					ResetFishDestinationIfOnPrey(_eaten[i]);

					if (Fish == null)
					{
						if (!_repeatingErrorFound)
						{
							_repeatingErrorFound = true;
							GameClass.HandleError("PondClass::FrameUpdate_Call Error Fish 3 == null");
						}
					}
					else
					{
						Fish.Eat(_eaten[i]);
					}
					_eaten[i] = null;
				}
			}
		}
	}

	public PreyManagerClass PreyManager
	{
		get
		{
			return _preyManager;
		}
	}

	public DecoratorManagerClass DecorationManager {
		get {
			return GameController.Obj.DecorationManager;
		}
	}

	public InfoPanelControllerClass InfoPanelController
	{
		// Reads through _pondUI, which is null until the first Refresh.
		get { return _pondUI.InfoPanelController; }
	}

	public GemCraftingButtonControllerClass GemCraftingButtonController {
		get
		{
			return _gemButtonCraftingController;
		}
	}

	/// <summary>
	/// -1 means not set yet. The getter reports it as 0, while WorldMoveLimit and the portal code
	/// read the raw field.
	/// </summary>
	private int _pondSizeIndex = -1;
	public int PondSizeIndex {
		get {
			return _pondSizeIndex < 0 ? 0 : _pondSizeIndex;
		}
		set {
			// Works only on a change. An out-of-range value is reported and then clamped, so 9
			// becomes 7 and -1 becomes 0. The boundary is then reset using the move limit plus 10.
			if (_pondSizeIndex != value)
			{
				if (value < 0 || value >= WORLD_RADII.Length)
				{
					GameClass.HandleError("Out of bounds. Setting PondSizeIndex to out of range value: " + value, true);
				}
				_pondSizeIndex = Mathf.Clamp(value, 0, WORLD_RADII.Length-1);
				_pondBoundary.RunTimeReset(PondSizeIndex, new[] {WorldMoveLimit + 10, 534} );
			}
		}
	}

	public int WorldMoveLimit {
		get {
			// During an expansion the limit grows with the boundary's scale. Example: radius 640
			// at scale 1.5 gives 960. Otherwise it is the fixed radius for the size.
			return IsExpanding() ? Mathf.FloorToInt(WORLD_RADII[_pondSizeIndex] * _pondBoundary.scaleX) : WORLD_RADII[_pondSizeIndex];
		}
	}




	/// <summary>
	/// Hides the gem button, starts the proximity check, and sends up to two orbs from the last gem
	/// row to the gem button; the second follows 0.4 s later, and only when its id is positive.
	/// </summary>
	public void GemPortalCreated()
	{
		_gemButtonCraftingController.GameplayVisible = false;
		_gemPortalProximityCheckStarted = true;

		if (Fish.Genetics.Fid == 0 && DecoratorManagerClass.Obj.Symbols.Count == 1)
		{
			GameClass.Obj.AnalyticsTrackFTUE("fid0_firstPortalCrafted", null, GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
		}
		GemProgressDataClass gps = Fish.Genetics.Gems;
		int gemid1 = gps.ItemIDForRow(gps.length - 1, true);
		int gemid2 = gps.ItemIDForRow(gps.length - 1, false);
		GameObject gemPortalObject = Obj.GemCraftingButtonController.GemCraftingButton.gameObject;
		Fish.AddOrb("gem", gemid1, gemPortalObject, 0.0f);
		if (gemid2 > 0)
		{
			// We need the wait in between two orbs to prevent the 2nd gem being eaten before going to the portal
			//... this seems to happen because the 2nd gem is added before the 1st one is eaten
			Fish.AddOrb("gem", gemid2, gemPortalObject, 0.4f);
		}

		// If the fish is not already in range, the player is pointed at the newest portal with a
		// sound, a panel and a swim destination.
		if (!GemPortalActivateCheck())
		{
			AudioClass.Play("Zen_UI_GoPortal", 0, 0);
			InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelExpandPondClass), 3f);
			if (DecoratorManagerClass.Obj != null)
			{
				DecorationPondSymbolClass portal = DecoratorManagerClass.Obj.Symbols[DecoratorManagerClass.Obj.Symbols.Count-1];
				SetFishDestination(portal);
			}
		}
	}

	/// <summary>
	/// Refills prey for the fish's portal level, shows the gem button again, and starts a new
	/// session.
	/// </summary>
	public void GemDataReinitialised() {
		PreyManager.UpdateAvailablePrey(_fish1.Genetics.Gems.PortalLevel);
		_gemButtonCraftingController.GameplayVisible = true;
		_fish1.Genetics.StartNewSession();
	}

	/// <summary>
	/// Returns false when there is no portal symbol at the current size index. It has side effects:
	/// when in range it stops the proximity check, removes the panel and releases the gem orbs,
	/// whose arrival calls GemPortalActivateComplete.
	/// </summary>
	public bool GemPortalActivateCheck()
	{
		if (DecorationManager == null || DecorationManager.Symbols == null || DecorationManager.Symbols.Count <= _pondSizeIndex)
		{
			return false;
		}

		DecorationPondSymbolClass portal = DecorationManager.Symbols[_pondSizeIndex];
		float distanceFromPortalX = _fish1.Position.x - portal.x;
		float distanceFromPortalY = _fish1.Position.y - portal.y;

		float distanceCalcAmt = distanceFromPortalX*distanceFromPortalX + distanceFromPortalY*distanceFromPortalY;
		// Compares squared distances, so 19600 means within 140 units (140 × 140). Example: offset
		// (100, 90) gives 18100, which is inside.
		float distanceActivationAmt = 19600f;
		if (distanceCalcAmt < distanceActivationAmt)
		{
			_gemPortalProximityCheckStarted = false;
			InfoPanelController.RemoveUniqueInfoPanel(typeof(InfoPanelExpandPondClass));
			Fish.ReleaseGemOrbsToPortal(portal.gameObject, GemPortalActivateComplete);
			// At portal level 8, the header is hidden ahead of ascension.
			if (Fish.Genetics.Gems.PortalLevel == 8)
			{
				_header.Hide(false);
			}

			return true;
		}
		return false;
	}

	/// <summary>
	/// Activates the portal at the current size. Below portal level 8 (the radius count) the pond
	/// grows; at 8 the fish ascends.
	/// </summary>
	private void GemPortalActivateComplete()
	{
		if (_pondSizeIndex >= DecorationManager.Symbols.Count)
		{
			GameClass.HandleError("GemPortalActivateComplete() index out of range: Symbols.Count=" + DecorationManager.Symbols.Count + ", _pondSizeIndex=" + _pondSizeIndex);
			return;
		}
		DecorationPondSymbolClass portal = DecorationManager.Symbols[_pondSizeIndex];
		portal.Activate();
		if (Fish.Genetics.Gems.PortalLevel < WORLD_RADII.Length)
		{
			if (Fish.Genetics.Fid == 0 && Fish.Genetics.Gems.PortalLevel == 0)
			{
				GameClass.Obj.AnalyticsTrackFTUE("fid0_firstPortalOpen", null, GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
			}
			AudioClass.Play("Zen_SFX_PortalPond", 0, 0);
			// The boundary tween takes the same duration argument as the portal-open tween, 4,
			// with an ease-in.
			_pondExpandingTween = new Tween(_pondBoundary, 4, Common.Transitions.EASE_IN, true);
			// Both checks only report; the scale below is computed regardless.
			if (PondSizeIndex >= Fish.Genetics.Gems.PortalLevel)
			{
				GameClass.HandleError("if we are completing Activation of the GemPortal then PortalLevel should be greater than PondSizeIndex. PondSizeIndex=" + PondSizeIndex, true);
			}
			else if (PondSizeIndex >= WORLD_RADII.Length - 1 || PondSizeIndex < 0)
			{
				GameClass.HandleError("PondSizeIndex and Fish.Genetics.Gems.PortalLevel are not in sync. Fish.Genetics.Gems.PortalLevel=" + Fish.Genetics.Gems.PortalLevel + ", PondSizeIndex=" + PondSizeIndex, true);
			}
			// Scale needed to reach the next radius. Example: size 0 gives 1 + 600/640 = 1.9375,
			// and 640 × 1.9375 = 1240. Size 1 gives about 1.484.
			float scaleTo = 1f + (WORLD_RADII[PondSizeIndex + 1] - WORLD_RADII[PondSizeIndex]) / (float) WORLD_RADII[PondSizeIndex];
			_pondExpandingTween.scaleTo(scaleTo);
			_pondExpandingTween.OnComplete += PondBoundaryScaleCompleteHandler;
			_pondExpandingTween.Activate();
			StartPortalOpenAnimation();

			// The portal is marked open before the expansion finishes, so a Refresh taken
			// mid-tween already uses the new size.
			Fish.Genetics.Gems.SetPortalOpened();
			SendOpenPortalCommsTick();
		}
		else
		{
			// Player performed an ascention
			if ((GameController.Obj.screenNavigator.IsInTransition) || (GameController.Obj.screenNavigator.activeScreen as ScreenPondClass) == null || PopupManagerClass.Obj.NumActivePopups != 0)
			{
				// We should run the ascension screen after the transitions (like loading the pond) and popups are all closed
				_shouldResumeAscension = true;
			}
			else
			{
				// With nothing in the way, the cutscene starts now; the deferred case is picked up
				// later by OnPondActivated.
				StartAscension();
			}
		}
	}

	/// <summary>
	/// Starts the cutscene on the pond clock and keeps the screen awake until
	/// AscensionCutsceneCompleted restores the setting. The fish is taken out of its slot and
	/// cleared as current pond fish, but stays in _fish1, so the share and close steps can still
	/// read its genetics.
	/// </summary>
	private void StartAscension()
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		// Zero dragon points is treated as the player's first ascension for analytics.
		if (gameData.DragonPoints == 0)
		{
			GameClass.Obj.AnalyticsTrackFTUE("first_ascension",null,GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
		}
		_activeCutscene = PrefabInstantiator.Obj.MakeAscensionCutscene().GetComponent<CutsceneAscensionClass>();
		_activeCutscene.StartCutscene(GetCurrentTime());
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		CutsceneBaseClass.OnCompleted += AscensionCutsceneCompleted;

		// This removes the dragon for the ascend portal.
		gameData.RemoveFishFromSlots(Fish.Genetics);

		gameData.CurrentPondFish = null;
		gameData.GiveRewards("ascension");
		GameClass.Obj.GameData.RegisterDragonInCollection(Fish.Genetics);

		// Immediate postprocessing of ascension events...
		AudioClass.MusicPlay(12);
		AudioClass.Play("Zen_SFX_Ascend", 0, 0);
		SendOpenPortalCommsTick();
	}

	/// <summary>
	/// Records an OPEN_PORTAL action in the current session and sends it right away with a
	/// communications tick.
	/// </summary>
	private void SendOpenPortalCommsTick()
	{
		// Perform comms tick with the new gem action string
		GameClass.Obj.GameData.CurrentSession.AddAction("OPEN_PORTAL");
		GameClass.Obj.CommunicationsTickHandler();
	}

	public void StopWooingOrMating()
	{
		if (_fishPartner != null)
		{
			_fishPartner.StopWooingOrMating();
		}
	}

	/// <summary>
	/// Clears the tween before stepping the size, so the setter's WorldMoveLimit reads the plain
	/// radius of the new size rather than a scaled one.
	/// </summary>
	private void PondBoundaryScaleCompleteHandler(object sender, EventArgs e)
	{

		_pondExpandingTween = null;
		PondSizeIndex++;

		// Time for a reward - yeahhhhh
		TextRiser.Display(Loc.T("Congratulations \nyou have expanded the pond.", "IDS_TEXT_RISER_POND_EXPANDED"));

	}

	/// <summary>
	/// True while a pond-expansion tween exists.
	/// </summary>
	public bool IsExpanding()
	{
		return !(_pondExpandingTween == null);
	}

	/// <summary>
	/// Points the click tap at a decoration and drops any prey target, so the fish heads there.
	/// </summary>
	public void SetFishDestination(EasyMonoBehaviour inTarget) {
		_lastMousePosition.setTo(inTarget.x, inTarget.y);
		TryShowClickTapElseHide(_lastMousePosition.x, _lastMousePosition.y);
		_preyTouched = null;
	}

	/// <summary>
	/// Releases the target only if the given prey was the one being chased.
	/// </summary>
	public void ResetFishDestinationIfOnPrey(PreyBaseClass inPrey) {
		if (inPrey == _preyTouched) {
			ClickTap.Hide();
			_preyTouched = null;
		}
	}

	public ScreenPondHeaderClass Header {
		get {
			return _header;
		}
	}

	/// <summary>
	/// Expects a player fish. It refreshes the level gauge and, when points are unspent, shows the
	/// level-up panel with a sound.
	/// </summary>
	private void LevelGainedEventHandler(object sender, EventArgs e)
	{
		(_fish1 as PlayerFishClass).LevelUp();
		_header.LevelGauge.UpdateTextAndGaugeValue();

		if (_fish1.Genetics.UnspentAttributePoints > 0)
		{
			int seconds = 3;
			// First fish at level 2 with 2 unspent points: the seconds factor cancels out, leaving
			// 3000 / 18 ≈ 166.67, which rounds to 167 seconds. It also arms the level-up hint.
			if (_fish1.Genetics.Fid == GeneticsClass.FID_FIRST_FISH && _fish1.Genetics.Level == 2 && _fish1.Genetics.UnspentAttributePoints == 2)
			{
				seconds = Mathf.RoundToInt(TimeUtility.TIME_IN_ONE_SECOND_IN_MILLISECONDS * 3000f / (TimeUtility.TIME_IN_ONE_SECOND_IN_MILLISECONDS * 18f));
				_levelUpNeverEverClicked = true;
				_levelUpNeverEverClickedStartMilliseconds = GetCurrentTime();
			}

			InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelLevelUpClass), seconds);
			AudioClass.Play("Zen_SFX_LevelUp", 0, 0);
		}
		// The prey manager hears about every level gain, after the panel logic.
		PreyManager.NotifyFishGainLevel(_fish1.Level);
		
		
		if (_fish1.Genetics.Fid == 0)
		{
			if (_fish1.Level == 2)
			{
				GameClass.Obj.AnalyticsTrackFTUE("fid0_gainLvl2",null,GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
			}
			if (_fish1.Level == 3)
			{
				GameClass.Obj.AnalyticsTrackFTUE("fid0_gainLvl3",null,GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
			}
			if (_fish1.Level == GeneticsClass.ADULT_LEVEL)
			{
				GameClass.Obj.AnalyticsTrackFTUE("fid0_gainLvl_Adult",null,GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
			}
		}



		// Risers go only to levels 1–2 and to the adult level.
		if (_fish1.Level <= 2)
		{
			TextRiser.Display(Loc.T("Congratulations \n your koi has gained a level.", "IDS_TEXT_RISER_KOI_GAINED_LEVEL"));
		}
		else if (_fish1.Level == GeneticsClass.ADULT_LEVEL)
		{
			TextRiser.Display(Loc.T("Your koi is now an adult \n it can now breed.", "IDS_TEXT_RISER_KOI_IS_ADULT"));
		}
	}

	/// <summary>
	/// Adult fish send a communications tick on each mid-level gain.
	/// </summary>
	private void MidLevelGainedEventHandler(object sender, EventArgs e)
	{
		PlayerFishClass playerFish = _fish1 as PlayerFishClass;
		if (playerFish != null && playerFish.Level >= GeneticsClass.ADULT_LEVEL)
		{
			GameClass.Obj.CommunicationsTickHandler();
		}
	}

	/// <summary>
	/// Only the gauge changes; level-up effects come from LevelGainedEventHandler.
	/// </summary>
	private void XpGainedEventHandler(object sender, EventArgs e)
	{
		_header.LevelGauge.UpdateTextAndGaugeValue();
	}

	public FullScreenCircularGaugeClass RingGauge
	{
		get { return _ringGauge; }
	}

	/// <summary>
	/// The hatch sound is skipped for intro eggs (negative id). The animation is parented to the
	/// environment at the egg position; its midpoint callback hatches the fish, and its completion
	/// shows the header.
	/// </summary>
	private void StartEggToFishAnimation()
	{
		Common.OutputAppendText("\n PondClass.as::StartEggToFishAnimation()", (uint)Common.TraceCodes.TRACE_800_KOI_AND_CELLS);

		AudioClass.MusicPlay(10);
		if (_egg.Id >= 0)
		{
			AudioClass.Play("Zen_SFX_Hatch", 0, 0);
		}

		_ringGauge.Hide(FullScreenCircularGaugeClass.GaugeType.HATCHING);
		_eggToFishAnimation.transform.SetParent(_environment.transform);
		_eggToFishAnimation.Easy.SetXY(_egg.x, _egg.y);
		_eggToFishAnimation.Play();
	}

	/// <summary>
	/// Reports null genetics but still calls HatchInstantly, which returns early without them.
	/// </summary>
	private void EggToFishAnimationMidPoint(object sender, System.EventArgs e)
	{
		if (_egg.Genetics == null)
		{
			GameClass.HandleError("EggToFishAnimationMidPoint - the _egg has null Genetics");
		}
		HatchInstantly(_egg.Genetics);
	}

	/// <summary>
	/// Drops the animation's parent and brings back the header once the egg-to-fish animation ends.
	/// </summary>
	private void EggToFishAnimationCompleteCallback(object sender, EventArgs e)
	{
		_eggToFishAnimation.transform.SetParent(null);
		AudioClass.MusicPlay(11);
        _header.Show(false);
	}

	/// <summary>
	/// Clears _egg directly rather than through the setter, so the egg fades out by itself instead
	/// of being destroyed at once.
	/// </summary>
	public void FadeToDestroyEgg()
	{
		if (_egg != null)
		{
			_egg.FadeToDestroy();
			_ringGauge.Hide(FullScreenCircularGaugeClass.GaugeType.HATCHING);
			_egg = null;
		}
	}

	/// <summary>
	/// Places the animation over the portal at the current size, inside the symbol layer, and plays
	/// it at speed 0.3.
	/// </summary>
	private void StartPortalOpenAnimation()
	{
		DecorationPondSymbolClass portal = (DecoratorManagerClass.Obj.Symbols[_pondSizeIndex]);
		Common.OutputAppendText("\n PondClass.as::StartPortalOpenAnimation()", 67108864u);

		_portalOpenAnimation.transform.SetParent(GetHolder(eHolder.Symbol).transform);
		_portalOpenAnimation.Easy.SetXY(portal.x, portal.y);

		float yieldTime = 1f;
		float yieldSpeed = 0.3f;
		_portalOpenAnimation.Time = yieldTime;
		_portalOpenAnimation.Speed = yieldSpeed;
		if (!_portalOpenAnimation.gameObject.activeSelf)
		{
			_portalOpenAnimation.gameObject.SetActive(true);
		}
		_portalOpenAnimation.Play();

		// Tween this thing to 3x scale & 0 alpha
		float portalActivateTweenDuration = 1.2f/yieldSpeed;

		// Duration 1.2 / 0.3 = 4. The effect grows from 0.1 to 3 times its size while fading from
		// 1 to 0.
		_portalOpenTween = new Tween(_portalOpenAnimation.Easy, portalActivateTweenDuration, Common.Transitions.EASE_IN_OUT, true);
		_portalOpenAnimation.Easy.alpha = 1;
		_portalOpenAnimation.Easy.scaleX = 0.1f;
		_portalOpenAnimation.Easy.scaleY = 0.1f;
		_portalOpenTween.fadeTo(0);
		_portalOpenTween.scaleTo(3f);
		_portalOpenTween.Activate();
	}

	/// <summary>
	/// Detaches the animation, stops its tween if still running, and switches the gem button to its
	/// offline symbol once the portal is open.
	/// </summary>
	private void PortalOpenAnimationCompleteCallback(object sender, EventArgs e)
	{
		_portalOpenAnimation.transform.SetParent(null);

		if (_portalOpenTween != null)
		{
			_portalOpenTween.Deactivate();
			_portalOpenTween = null;
		}

		if (_fish1.Genetics.Gems.PortalOpened)
		{
			_gemButtonCraftingController.ShowingOfflineSymbol = true;
		}
	}

	/// <summary>
	/// Wires the share popup's share and continue actions, then restores the normal screen sleep
	/// setting.
	/// </summary>
	private void AscensionCutsceneCompleted()
	{
		PopupShareClass sharePopupRef = (PopupShareClass)GameController.Obj.GetPopup("Share");
		sharePopupRef.OnShare = GetAscensionShareBarDataLoader;
		sharePopupRef.OnContinue = AscensionCutsceneClose;
		sharePopupRef.Show(0.401f);

		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	/// <summary>
	/// Logs the share and shares the ascended fish's pattern and colours.
	/// </summary>
	private void GetAscensionShareBarDataLoader() {
		GameController.Obj.Analytics.LogEvent ("Game", "DragonShare", "AscensionShare", 1);
		GeneticsClass replay = Fish.Genetics;
		ZKNativeShare.Obj.ShareDragon(replay.SkinPatternIndex, replay.ColourBaseIndex, replay.ColourSpotIndex, true);
	}

	/// <summary>
	/// Builds the reward data from the cutscene's dragon image and the fish's colours, clears the
	/// cutscene (so IsAscending becomes false), shows the rewards popup, and starts hiding the
	/// share popup.
	/// </summary>
	private void AscensionCutsceneClose()
	{
		CutsceneAscensionClass cutscene = (_activeCutscene as CutsceneAscensionClass);
		Sprite dragonTexture = cutscene.DragonTexture;
		DataRewardClass rewardTypeData = new DataRewardClass();
		rewardTypeData.Type = "ascension";
		rewardTypeData.DragonTexture = dragonTexture;
		rewardTypeData.BaseColor = Fish.Genetics.ColourBase;
		rewardTypeData.PatternColor = Fish.Genetics.ColourSpot;
		rewardTypeData.Cutscene = cutscene;
		rewardTypeData.PatternIndex = Fish.Genetics.SkinPatternIndex;
		rewardTypeData.IsRare = GeneticsClass.IsRareColour(Fish.Genetics.ColourSpotIndex);
		_activeCutscene = null;
		GameClass.Obj.GameData.Context = rewardTypeData;

		// Stop cutscene audio
		AudioClass.StopSound("Zen_SFX_Ascend");

		// Reset and launch music
		AudioClass.MusicPlay(13);

		GameController.Obj.GetPopup("Rewards").Show(0.401f);
		GameController.Obj.GetPopup("Share").StartHide(0.402f);
	}

	// Promotion pack and store available advertisement
	private void TryShowPromotionToPlayer() {
		// Removes itself first, so it runs at most once per subscription, and shows once per pond
		// instance. A fid 1 fish must be above level 5. The panel is created whenever those checks
		// pass, but initialised only when a promotion product is found.
		IAP.Obj.StoreOpenEvent -= TryShowPromotionToPlayer;

		GeneticsClass currentFish = GameClass.Obj.GameData.CurrentPondFish;
		if (!_shownStoreOfferInfoPanel && currentFish != null) {
			if (currentFish.Fid != 1 || currentFish.Level > 5) {
				string promotionID = String.Empty;
				string promotionProductID = String.Empty;
				bool promotionAvailable = GameShopClass.GetPromotionProduct(ref promotionID, ref promotionProductID);
				InfoPanelPromotionPackClass infoPanel = PrefabInstantiator.Obj.MakeInfoPanel().AddComponent<InfoPanelPromotionPackClass>();
				_shownStoreOfferInfoPanel = true;
				if (promotionAvailable) {
					infoPanel.Initialise(promotionProductID, promotionID);
				}
			}
		}
	}
}
