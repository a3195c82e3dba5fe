/*
 * Shows and edits one fish, which SetActive takes from the game data's Context when the panel
 * opens: its name, level gauge, portal progress, boost timers and three attribute bars. Attribute
 * points go into a pending list seeded from the fish's current values, and only
 * SaveAbilityPointChanges writes them back to the fish. Every exit path calls it first: back,
 * play, shop, gift and release. Boost buttons spend a stored boost count, log a USE_BOOST action
 * to the current session and add seconds either to the live pond fish or to the fish record.
 * Initialise reads _context, so _context must be assigned before Initialise runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using lib.locale;
using lib.storage;
using lib.utils;
using Facebook.Unity;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScreenFishDetailsClass : ScreenPanelBaseClass
{
	/// <summary>
	/// Seconds added to a boost type's remaining time each time one boost is spent.
	/// </summary>
	public const uint PER_BOOST_DURATION = 300;

	private const int BOOST_TYPE_COUNT = 2;
	/// <summary>
	/// A boost is only spent while remaining seconds are at most 1800 - 300 = 1500, so this screen
	/// never pushes a timer past 1800; at 1501 the seconds label flashes instead.
	/// </summary>
	private const uint MAX_BOOST_DURATION = 1800;		// Arbitary number, change as needed
	/// <summary>
	/// Length of the shrink-back animation on a seconds label after a rejected boost.
	/// </summary>
	private const float SECONDS_WARNING_TWEEN_DURATION = 0.3f;

	[SerializeField]
	protected FishAnimationClass _fish;
	[SerializeField]
	protected Text FishNameLabel;
	[SerializeField]
	protected Text FishNameSubLabel;
	[SerializeField]
	protected InputField FishNameInput;
	[SerializeField]
	protected LevelGaugeClass LevelGauge;
	[SerializeField]
	protected Image PathToAscensionIndicator;
	[SerializeField]
	protected Text PathToAscensionLabel;
	[SerializeField]
	protected Text AbilityPointsLabel;
	[SerializeField]
	protected Text AbilityPointsToAllocateLabel;
	[SerializeField]
	protected Text AgilityPointsHeader;
	[SerializeField]
	protected Text SpeedPointsHeader;
	[SerializeField]
	protected Text RarityPointsHeader;
	[SerializeField]
	protected Text TooltipLabel;
	[SerializeField]
	protected Button AgilityBoostButton;
	[SerializeField]
	protected Button SpeedBoostButton;
	[SerializeField]
	protected PulsingButtonClass AbilityPointsResetButton;
	[SerializeField]
	protected RipplingButtonClass PlayButton;
	[SerializeField]
	protected RipplingButtonClass ReleaseButton;
	[SerializeField]
	protected RipplingButtonClass GiftButton;
	[SerializeField]
	protected RipplingButtonClass ShareButton;
	[SerializeField]
	protected Text ReleaseText;
	[SerializeField]
	protected Text GiftText;
	[SerializeField]
	protected Text ShareText;
	
	[SerializeField]
	protected InputField FishNameTextInput;
	[SerializeField]
	protected Text _agilityBoostCountLabel;
	[SerializeField]
	protected Text _agilityBoostSecondsLabel;
	[SerializeField]
	protected Text _speedBoostCountLabel;
	[SerializeField]
	protected Text _speedBoostSecondsLabel;
	[SerializeField]
	protected List<Toggle> PortalSymbols;
	[SerializeField]
	protected List<Button> AbilityBoostButtons;
	[SerializeField]
	protected List<Toggle> AbilityInfoButtons;
	[SerializeField]
	protected List<StatBarClass> ProgressBarList;
	[SerializeField]
	protected List<Text> ProgressValueMax;
	[SerializeField]
	protected List<PulsingButtonClass> ProgressAddPoint;
	
	private GeneticsClass _context;
	/// <summary>
	/// Pending attribute values before saving; index 0 is agility, 1 speed, 2 intelligence (shown
	/// under the Rarity header).
	/// </summary>
	private List<int> _adjustedAbilityPoints;
	/// <summary>
	/// Index of the info toggle that is currently on, or -1 when none is.
	/// </summary>
	private int _infoButtonIndex = -1;
	/// <summary>
	/// Parent of TooltipLabel; InfoButtonTriggered moves it and SetActive(false) hides it.
	/// </summary>
	private GameObject _tooltipLabelGroup;
	private EasyMonoBehaviour _agilitySecondsEasyMono;
	private EasyMonoBehaviour _speedSecondsEasyMono;
	/// <summary>
	/// One warning tween per boost type, indexed like the boost type (0 agility, 1 speed); null
	/// until Initialise runs.
	/// </summary>
	private Tween[] _secondsLabelTweenArray;

	public override void SetActive(bool inActive)
	{
		if (inActive)
		{
			// Assigned before the base call, so any initialisation it triggers already sees this
			// fish.
			_context = GameClass.Obj.GameData.Context as GeneticsClass;
		}
		
		base.SetActive(inActive);

		if (inActive)
		{
			RefreshFishImage();
			Refresh();
		}
		else
		{
			// Clean up one of the info buttons if active
			if (_infoButtonIndex != -1)
			{
				if (_tooltipLabelGroup != null)
				{
					_tooltipLabelGroup.SetActive(false);
				}
				// Clears the selected toggle and the index so the screen reopens with no tooltip
				// row selected.
				AbilityInfoButtons[_infoButtonIndex].isOn = false;
				_infoButtonIndex = -1;
			}

			// Null before Initialise has run, when there are no tweens to stop.
			if (_secondsLabelTweenArray != null)
			{
				for (int loop = 0; loop < BOOST_TYPE_COUNT; loop++)
				{
					// Stops any unfinished warning and puts the label back to scale 1, so it
					// doesn't stay enlarged when the screen is reopened.
					if (!_secondsLabelTweenArray[loop].isComplete)
					{
						_secondsLabelTweenArray[loop].Deactivate();
						_secondsLabelTweenArray[loop].Target.scaleXY = 1.0f;
					}
				}
				
				// Clears the red warning colour that BoostTriggered sets, since the tween that
				// would reset it may have been stopped above.
				_agilityBoostSecondsLabel.color = Color.white;
				_speedBoostSecondsLabel.color = Color.white;
			}
		}
	}
	
	protected override void Initialise()
	{
		_headerTitle = Loc.T("Koi Details", "IDS_KOI_DETAILS_HEADER");

		base.Initialise();

		// Seeded once from the fish's values; RefreshAbilityUI, AddPointButtonTriggered and
		// SaveAbilityPointChanges all rely on the 0/1/2 order.
		_adjustedAbilityPoints = new List<int>();
		_adjustedAbilityPoints.Add(_context.AgilityAttribute.Value);
		_adjustedAbilityPoints.Add(_context.SpeedAttribute.Value);
		_adjustedAbilityPoints.Add(_context.IntelligenceAttribute.Value);
		
		PathToAscensionLabel.text = Loc.T("Path to ascension", "IDS_FISH_DETAILS_PATH_TO_ASCENSION");

		// Button order must match the boost type indexes used by GetBoostSeconds and
		// BoostTriggered.
		AbilityBoostButtons[0].onClick.AddListener(BoostAgilityTriggered);
		AbilityBoostButtons[1].onClick.AddListener(BoostSpeedTriggered);
		
		// The tweens animate an EasyMonoBehaviour, so one is reused if already on the label or
		// added otherwise.
		_agilitySecondsEasyMono = _agilityBoostSecondsLabel.GetComponent<EasyMonoBehaviour>();
		if (_agilitySecondsEasyMono == null)
		{
			_agilitySecondsEasyMono = _agilityBoostSecondsLabel.gameObject.AddComponent<EasyMonoBehaviour>();
		}

		_speedSecondsEasyMono = _speedBoostSecondsLabel.GetComponent<EasyMonoBehaviour>();
		if (_speedSecondsEasyMono == null)
		{
			_speedSecondsEasyMono = _speedBoostSecondsLabel.gameObject.AddComponent<EasyMonoBehaviour>();
		}

		_secondsLabelTweenArray = new Tween[BOOST_TYPE_COUNT];
		// Built once here; BoostTriggered reuses them through RunTimeReset rather than making new
		// tweens.
		_secondsLabelTweenArray[0] = new Tween(_agilitySecondsEasyMono, SECONDS_WARNING_TWEEN_DURATION, Common.Transitions.LINEAR, true);
		_secondsLabelTweenArray[1] = new Tween(_speedSecondsEasyMono, SECONDS_WARNING_TWEEN_DURATION, Common.Transitions.LINEAR, true);

		// These handlers run when the ripple animation ends, not on the initial press.
		PlayButton.RippleEndEvent = ToPondButtonTriggered;
		ReleaseButton.RippleEndEvent = ReleaseButtonTriggered;
		GiftButton.RippleEndEvent = GiftButtonTriggered;
		ShareButton.RippleEndEvent = ShareButtonTriggered;

		AbilityPointsToAllocateLabel.text = Loc.T("Ability points to allocate", "IDS_KOI_STATS_FISH_ABILITIES");
		
		AgilityPointsHeader.text = Loc.T("Agility","IDS_FISH_ABILITY_AGILITY");
		SpeedPointsHeader.text = Loc.T("Speed", "IDS_FISH_ABILITY_SPEED");
		RarityPointsHeader.text = Loc.T("Rarity", "IDS_FISH_ABILITY_RARITY");

		ReleaseText.text = Loc.T("Release","IDS_RELEASE_FISH");
		GiftText.text = Loc.T("Gift","IDS_GIFT_FISH");
		ShareText.text = Loc.T("Share","IDS_SHARE_FISH");

		// The parent group is moved and hidden, not just the label, so its background follows the
		// text.
		_tooltipLabelGroup = TooltipLabel.transform.parent.gameObject;

		LevelGauge.UpdateAfter = 0.4f;
	}

	private void RefreshFishImage()
	{
		// Fin and tail glow are on when boost type 0 or 1 has any seconds left.
		_fish.Initialise(_context.SkinPatternIndex, _context.ColourBaseIndex, _context.ColourSpotIndex, _context.GetBoostSeconds(0) != 0u, _context.GetBoostSeconds(1) != 0u, true);
		_fish.ScaleByLevel(_context.Level, 0.8f);
	}

	public void Refresh()
	{
		// Generic
		FishNameLabel.text = _context.DisplayName;
		// When the fish has no custom name, the sub-label shows the edit hint; otherwise it shows
		// the default name under the custom one.
		FishNameSubLabel.text = (_context.AltName == null || _context.AltName == string.Empty) ? Loc.T("Tap name to edit", "IDS_CLICK_NAME_TO_EDIT"): _context.DisplayDefaultName;

		LevelGauge.genetics = _context;

		
		// Maxima are set before ResetAbilityPoints fills the values, so the bars are scaled
		// against the current caps.
		ProgressBarList[0].Maximum = _context.AgilityAttribute.Cap;
		ProgressBarList[1].Maximum = _context.SpeedAttribute.Cap;
		ProgressBarList[2].Maximum = _context.IntelligenceAttribute.Cap;
		
		// Any unsaved pending allocation is thrown away on every Refresh.
		ResetAbilityPoints();
		
		// Portals
		int portalLevel = _context.Gems.PortalLevel - (_context.Gems.PortalOpened ? 0 : 1);
		// Only toggles whose state differs are changed, which avoids setting isOn to a value it
		// already has.
		for (int loop = PortalSymbols.Count - 1; loop >= 0; loop--)
		{
			if (loop < portalLevel)
			{
				if (!PortalSymbols[loop].isOn)
				{
					PortalSymbols[loop].isOn = true;
				}
			}
			else
			{
				if (PortalSymbols[loop].isOn)
				{
					PortalSymbols[loop].isOn = false;
				}
			}
		}
		// 0.125 per level, so a portal level of 8 fills the indicator completely.
		PathToAscensionIndicator.fillAmount = portalLevel * 0.125f;

		// Boosts
		UpdateAgilityBoostValuesAndEffect();
		UpdateSpeedBoostValuesAndEffect();
	}

	private void UpdateAgilityBoostValuesAndEffect()
	{
		_agilityBoostCountLabel.text = GameClass.Obj.GameData.BoostAgility.ToString();
		
		// Remaining seconds for boost type 0 become the time label; the same value drives the fin
		// glow.
		_agilityBoostSecondsLabel.text = Common.DelayToTimeCode((int)_context.GetBoostSeconds(0));
		_fish.FinGlow = (_context.GetBoostSeconds(0) == 0) ? false : true;
	}

	private void UpdateSpeedBoostValuesAndEffect()
	{
		_speedBoostCountLabel.text = GameClass.Obj.GameData.BoostSpeed.ToString();
		
		_speedBoostSecondsLabel.text = Common.DelayToTimeCode((int)_context.GetBoostSeconds(1));
		_fish.TailGlow = (_context.GetBoostSeconds(1) == 0) ? false : true;
	}

	/// <summary>
	/// Recomputes the unspent count from the pending list and redraws the bars, the value/cap
	/// labels and the add-point buttons.
	/// </summary>
	private void RefreshAbilityUI()
	{
		// unspentAttributePoints = maxAttributeValueLevelNumber - totalAttributeValue
		// maxAttributeValueLevelNumber = math.min(levelNumber, sum of 3_attribs.cap values)
		// This is because you can never go over, say, a max level of 50
		// totalAttributeValueLevelNumber is the sum of all 3 attribute.base (which can be minus)
		int maxAttributeValueLevelNumber = _context.AgilityAttribute.Cap + _context.SpeedAttribute.Cap + _context.IntelligenceAttribute.Cap - (_context.AgilityAttribute.Base + _context.SpeedAttribute.Base + _context.IntelligenceAttribute.Base);
		int adjustedAttributeAmount = _adjustedAbilityPoints[0] + _adjustedAbilityPoints[1] + _adjustedAbilityPoints[2] - (_context.AgilityAttribute.Base + _context.SpeedAttribute.Base + _context.IntelligenceAttribute.Base);
		// Example: caps 10, 10, 10, bases 0, pending 2, 1, 0, level 5 gives max 30 and adjusted 3,
		// so unspent is min(5, 30) - 3 = 2.
		int unspentAttributePoints = Mathf.Min(_context.Level, maxAttributeValueLevelNumber) - adjustedAttributeAmount;

		if (unspentAttributePoints < 0)
		{
			// A negative count is only reported; the method goes on and shows it.
			GameClass.HandleError("ScreenFishDetailClass::Refresh(): _context.UnspentAttributePoints < 0 - should not happen");
		}
		
		AbilityPointsLabel.text = unspentAttributePoints.ToString();

		ProgressBarList[0].Value = _adjustedAbilityPoints[0];
		ProgressBarList[1].Value = _adjustedAbilityPoints[1];
		ProgressBarList[2].Value = _adjustedAbilityPoints[2];
		
		// Each label becomes "value / cap", with the value wrapped in a white rich-text colour
		// tag.
		ProgressValueMax[0].text = "<color=#FFFFFFFF>" + ProgressBarList[0].Value + "</color>";
		ProgressValueMax[1].text = "<color=#FFFFFFFF>" + ProgressBarList[1].Value + "</color>";
		ProgressValueMax[2].text = "<color=#FFFFFFFF>" + ProgressBarList[2].Value + "</color>";

		ProgressValueMax[0].text = ProgressValueMax[0].text + " / " + _context.AgilityAttribute.Cap;
		ProgressValueMax[1].text = ProgressValueMax[1].text + " / " + _context.SpeedAttribute.Cap;
		ProgressValueMax[2].text = ProgressValueMax[2].text + " / " + _context.IntelligenceAttribute.Cap;
		
		// The add-point buttons are enabled and pulsing with white text only while points remain;
		// otherwise they are disabled with black text.
		for (int loop = 0; loop < ProgressAddPoint.Count; loop++)
		{
			ProgressAddPoint[loop].interactable = (unspentAttributePoints > 0);
			ProgressAddPoint[loop].SetPulsing(unspentAttributePoints > 0);
			
			Text textButton = ProgressAddPoint[loop].GetComponentInChildren<Text>();
			if(unspentAttributePoints > 0)
			{
				textButton.color = Color.white;
			}
			else
			{
				textButton.color = Color.black;
			}
		}
	}
	
	//This is the onClick button for agility boost button
	private void BoostAgilityTriggered()
	{
		// Passes the current stock, so a stock of zero sends the player to the shop instead of
		// using a boost.
		BoostTriggered(0, GameClass.Obj.GameData.BoostAgility);
	}

	//This is the onClick button for speed boost button
	private void BoostSpeedTriggered()
	{
		BoostTriggered(1, GameClass.Obj.GameData.BoostSpeed);
	}

	private void BoostTriggered(int inBoostType, int inBoostCount)
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		
		// With no stock left, pending points are saved before the shop screen is pushed, because
		// leaving would otherwise drop them.
		if (inBoostCount > 0)
		{
			uint secs = _context.GetBoostSeconds(inBoostType);
			
			// Both values are uint; the right side is 1500, so the check caps the timer at 1800
			// after the addition.
			if (secs <= MAX_BOOST_DURATION - PER_BOOST_DURATION)
			{
				// Client can use this same code to signify its intent to use the boost as the SVR uses to indentify a use boost
				gameData.CurrentSession.AddAction("USE_BOOST|" + (inBoostType == 0 ? "AGILITY" : "SPEED") + "|" + _context.Fid);

				// For the fish currently in the pond, the boost goes through the pond's live fish;
				// any other fish only has its stored seconds raised.
				if (GameClass.Obj.GameData.CurrentPondFish == _context)
				{
					PondClass.Obj.Fish.Boost(inBoostType, PER_BOOST_DURATION);
				}
				else
				{
					_context.ModifyBoostSeconds(inBoostType, (int) PER_BOOST_DURATION);
				}
	
				// The stock is decremented and the matching count, timer label and glow are
				// redrawn.
				if (inBoostType == 0)
				{
					gameData.BoostAgility--;
					UpdateAgilityBoostValuesAndEffect();
				}
				else if (inBoostType == 1)
				{
					gameData.BoostSpeed--;
					UpdateSpeedBoostValuesAndEffect();
				}
			}
			else
			{
				// A running warning is stopped first, so repeated taps restart it from 1.2 scale
				// rather than piling up.
				if (!_secondsLabelTweenArray[inBoostType].isComplete)
				{
					_secondsLabelTweenArray[inBoostType].Deactivate();
				}
				
				_secondsLabelTweenArray[inBoostType].RunTimeReset((inBoostType == 0 ? _agilitySecondsEasyMono : _speedSecondsEasyMono), SECONDS_WARNING_TWEEN_DURATION, Common.Transitions.LINEAR);
				_secondsLabelTweenArray[inBoostType].Target.scaleXY = 1.2f;
				_secondsLabelTweenArray[inBoostType].scaleTo(1.0f);
				// The completion handler turns the label white again once the shrink to 1.0
				// finishes.
				_secondsLabelTweenArray[inBoostType].OnComplete += OnSecondsTextTweenCompleteHandler;
				_secondsLabelTweenArray[inBoostType].Activate();

				if (inBoostType == 0)
				{
					_agilityBoostSecondsLabel.color = Color.red;
				}
				else
				{
					_speedBoostSecondsLabel.color = Color.red;
				}
			}
		}
		else
		{
			SaveAbilityPointChanges();
			GameController.Obj.screenNavigator.Push(inBoostType == 0 ? "ShopAgilityBoost" : "ShopSpeedBoost");
		}
	}

	private void OnSecondsTextTweenCompleteHandler(object sender, EventArgs e)
	{
		// Expects the sender to be a Tween whose target carries the seconds Text.
		Tween sendingTween = sender as Tween;
		Text tempText = sendingTween.Target.GetComponent<Text>();
		tempText.color = Color.white;
	}

	public void InfoButtonTriggered(Toggle inToggle)
	{
		if (inToggle.isOn)
		{
			// The row index sets the tooltip height, moving 60 units down per row (-440, -500,
			// -560); a toggle not in the list gives -1, no case matches and the label is set to
			// null.
			_infoButtonIndex = AbilityInfoButtons.IndexOf(inToggle);
			string info = null;

			RectTransform tooltipLabelGroupRecTransform = TooltipLabel.transform.parent.GetComponent<RectTransform>();
			Vector3 tooltipLabelGroupPos = tooltipLabelGroupRecTransform.anchoredPosition3D;

			switch (_infoButtonIndex)
			{
			case 0:
				tooltipLabelGroupPos.y = -440;
				info = Loc.T("Higher agility means your koi can make sharper turns, and also lunge at targets from further away.", "IDS_FISH_AGILITY_HELP");
				break;
				
			case 1:
				tooltipLabelGroupPos.y = -500;
				info = Loc.T("Allows you to swim faster and improves your chances of catching the faster targets.", "IDS_FISH_SPEED_HELP");
				break;
			
			case 2:
				tooltipLabelGroupPos.y = -560;
				info = Loc.T("Higher rarity increases the chance that rare colours will be passed on to your offspring.", "IDS_FISH_INTELLIGENCE_HELP");
				break;
			}

			TooltipLabel.text = info;
			tooltipLabelGroupRecTransform.anchoredPosition3D = tooltipLabelGroupPos;
		}
		else
		{
			// Turning a toggle off only clears the index; the tooltip text and position are left
			// as they were.
			_infoButtonIndex = -1;
		}
	}
	
	public void AddPointButtonTriggered(int inIndex)
	{
		AudioClass.Play("Zen_UI_Upgrade");
		
		// Gated on the fish's recorded spend, not on the pending list; RefreshAbilityUI is what
		// disables the buttons once pending points run out.
		int unspentAttributePoints = _context.Level - _context.AttributePointsSpent;

		if (unspentAttributePoints > 0)
		{
			Attribute attribute = null;
			switch (inIndex)
			{
			case 0:
				attribute = _context.AgilityAttribute;
				break;
				
			case 1:
				attribute = _context.SpeedAttribute;
				break;
				
			case 2:
				attribute = _context.IntelligenceAttribute;
				break;
			}
				
			// A pending value already at its cap gets an alert instead of another point.
			if (_adjustedAbilityPoints[inIndex] < attribute.Cap)
			{
					_adjustedAbilityPoints[inIndex]++;
				RefreshAbilityUI();
					
				// On the first allocation the reset button is enabled, set pulsing and its second
				// Image made fully opaque, undoing the dimmed state from ResetAbilityPoints.
				if (!AbilityPointsResetButton.interactable)
				{
					AbilityPointsResetButton.interactable = true;
					AbilityPointsResetButton.SetPulsing(true);
					AbilityPointsResetButton.GetComponentsInChildren<Image>()[1].color = Color.white;
				}
			}
			else
			{
				AlertManager.ShowAlertOk(Loc.T("You have reached the limit of this attribute for this koi. No more points may be allocated.", "IDS_KOI_ATTRIBUTE_LIMIT_REACHED"), 
				                         null,
				                         AlertClass.Type.ALERT_INFO);
			}
		}
	}

	public void ToPondButtonTriggered()
	{
		// This fish becomes the pond fish before the pending points are saved and the screen is
		// left.
		GameClass.Obj.GameData.CurrentPondFish = _context;
		SaveAbilityPointChanges();

		// Pops back when the pond is already on the stack; otherwise pushes Pond and rewrites the
		// stack to MainMenu, Pond so back from the pond leads to the main menu.
		if (GameController.Obj.screenNavigator.CanPopToPond)
		{
			GameController.Obj.screenNavigator.Pop();
		}
		else
		{
			GameController.Obj.screenNavigator.Push("Pond");
			GameController.Obj.screenNavigator.RewriteStack(new [] { "MainMenu", "Pond" });
		}
	}

	public void ResetAbilityPointsTriggered()
	{
		AudioClass.Play("Zen_UI_Revert");
		ResetAbilityPoints();
	}

	public void ResetAbilityPoints()
	{
		// Discards pending points, then disables the reset button and dims it to alpha 0.2 until
		// the next allocation.
		_adjustedAbilityPoints[0] = _context.AgilityAttribute.Value;
		_adjustedAbilityPoints[1] = _context.SpeedAttribute.Value;
		_adjustedAbilityPoints[2] = _context.IntelligenceAttribute.Value;
		RefreshAbilityUI();
		
		Color tempColour = Color.white;
		tempColour.a = 0.2f;
		AbilityPointsResetButton.interactable = false;
		AbilityPointsResetButton.SetPulsing(false);
		AbilityPointsResetButton.GetComponentsInChildren<Image>()[1].color = tempColour;
	}

	public void ReleaseButtonTriggered()
	{
		// The player's last fish can't be released; any other fish needs a Yes in the confirmation
		// alert.
		if(GameClass.Obj.GameData.FishList.Count == 1)
		{
			AlertManager.ShowAlertOk(Loc.T("You cannot release your last koi!","IDS_CANNOT_RELEASE_LAST_KOI"), null,
			                      AlertClass.Type.ALERT_STOP);
		}
		else
		{
			AlertManager.ShowAlertYesNo(Loc.T("This koi will be permanently removed. Do you wish to release this koi?","IDS_CONFIRM_RELEASE_KOI"), null,
			                            AlertClass.Type.ALERT_WARNING,
			                            ConfirmReleaseFishHandler);
		}
	}
	
	public void ConfirmReleaseFishHandler()
	{
		AudioClass.Play("Zen_UI_Trash");
		NukeFishPermanentlyAndExitThisScreen();
	}
	
	private void NukeFishPermanentlyAndExitThisScreen()
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		PondSessionClass currentSession = gameData.CurrentSession;
		// The NUKE_FISH action is logged before the fish is removed from the local data.
		currentSession.AddAction("NUKE_FISH|" + _context.Fid.ToString());

		// Make sure we are not playing with this one first
		if (_context == gameData.CurrentPondFish)
		{
			_context.StopSession();
			// A replacement pond fish is chosen, with the released one passed in.
			gameData.CurrentPondFish = gameData.GetLastPlayedFish(_context);
		}
		
		// To avoid the delay in the timer event for a fast player
		GameClass.Obj.CommunicationsTickHandler();
		
		// The fish is taken out of the game data's slots before the stack is rewritten.
		gameData.RemoveFishFromSlots(_context);
		
		SaveAbilityPointChanges();

		// The stack is rewritten to end in FishDetails, so the Pop lands on FishList.
		GameController.Obj.screenNavigator.RewriteStack(new [] { "MainMenu", "FishList", "FishDetails" });
		GameController.Obj.screenNavigator.Pop();
	}

	public void GiftButtonTriggered()
	{
		// Gifting checks run in order: last fish, gift-count limit from PondData, level limit,
		// Facebook login; only when all pass does the gift screen open.
		if(GameClass.Obj.GameData.FishList.Count == 1)
		{
			AlertManager.ShowAlertOk(Loc.T("You cannot give away your last koi!","IDS_CANNOT_GIFT_LAST_KOI"), null,
			                      AlertClass.Type.ALERT_STOP);
		}
		else if (_context.GiftCount >= GameClass.Obj.PondData["maxTimesFishCanBeGifted"].AsInt)
		{
			// The message differs by count: more than one previous gift gives the "too many times"
			// text, otherwise the "it was a gift" text.
			AlertManager.ShowAlertOk(_context.GiftCount > 1 ? Loc.T("You cannot give away this Koi, it has been given away too many times (and is feeling a bit unloved).", "IDS_CANNOT_REGIFT_KOI_MANY_TIMES") : Loc.T("You cannot give away this Koi, it was a gift!", "IDS_CANNOT_REGIFT_KOI"), 
			                      null, AlertClass.Type.ALERT_STOP);
		}
		else if(_context.Level > GameClass.Obj.PondData["maxLevelFishCanBeGifted"].AsInt)
		{
			AlertManager.ShowAlertOk(Loc.T("Only level " + (string)GameClass.Obj.PondData["maxLevelFishCanBeGifted"] + " or lower koi can be gifted!", "IDS_GIFTING_MAX_LEVEL_KOI", (string)GameClass.Obj.PondData["maxLevelFishCanBeGifted"]),
			                         Loc.T("Cannot gift this koi", "IDS_GIFTING_MAX_LEVEL_KOI_TITLE"), AlertClass.Type.ALERT_STOP);
		}
		else if (!FB.IsLoggedIn)
		{
			// Answering Yes calls the Facebook connect method; this path doesn't go on to the gift
			// screen.
			AlertManager.ShowAlertYesNo(Loc.T("You need to connect to Facebook to gift koi. Connect now?", "IDS_ADD_FRIENDS_FACEBOOK_CONNECT"),
			                            null,
			                            AlertClass.Type.ALERT_INFO,
			                            FacebookClass.Obj.Connect);
		}
		else
		{
			ProceedToGiftKoi();
		}
	}

	public void ShareButtonTriggered()
	{
		ZKNativeShare.Obj.ShareFish(_context);
	}

	public override void BackButtonTriggeredHandler()
	{
		SaveAbilityPointChanges();
		base.BackButtonTriggeredHandler();
	}
	
	/// <summary>
	/// Writes a pending value only when it is higher than the stored one, so attributes can only
	/// rise here; the null checks make it a no-op before setup.
	/// </summary>
	private void SaveAbilityPointChanges()
	{
		if ((_context != null) && (_adjustedAbilityPoints != null))
		{
			// Will only save changes if attribute changed
			if (_adjustedAbilityPoints[0] > _context.AgilityAttribute.Value)
			{
				_context.AgilityAttribute.Value = _adjustedAbilityPoints[0];
			}
			if (_adjustedAbilityPoints[1] > _context.SpeedAttribute.Value)
			{
				_context.SpeedAttribute.Value = _adjustedAbilityPoints[1];
			}
			if (_adjustedAbilityPoints[2] > _context.IntelligenceAttribute.Value)
			{
				_context.IntelligenceAttribute.Value = _adjustedAbilityPoints[2];
			}
		}
	}

	private void ProceedToGiftKoi()
	{
		// Context is pointed at this fish so the gifting screen works on it.
		GameClass.Obj.GameData.Context = _context;
		SaveAbilityPointChanges();
		GameController.Obj.screenNavigator.Push("GiftingKoi");
	}
	
	public void FishNameLabelTouchTriggeredHandler()
	{
		// Shows the input background and a smaller placeholder name; FishNameTextEnterKeyHandler
		// puts the size back to 37.
		FishNameTextInput.GetComponent<Image>().enabled = true;
		FishNameLabel.text = Loc.T("new name","IDS_NEW_KOI_NAME");
		FishNameLabel.fontSize = 20;
	}

	public void FishNameTextEnterKeyHandler(string inName)
	{
		FishNameLabel.fontSize = 37;
		
		// Empty input keeps the data as it is and only restores the label to the custom name, or
		// to the default name when the custom name is empty.
		if(inName == string.Empty || inName == null)
		{
			if(_context.AltName == string.Empty)
			{
				FishNameLabel.text = _context.DisplayDefaultName;
			}
			else
			{
				FishNameLabel.text = _context.AltName;
			}
		}
		else
		{
			// A non-empty name is stored, shown above the default name, and sent to the session as
			// CHANGE_NAME with the fish id and SVR_alt_name.
			_context.AltName = inName;
			FishNameLabel.text = _context.AltName;
			FishNameSubLabel.text  = _context.DisplayDefaultName;
		
			GameClass.Obj.GameData.CurrentSession.AddAction("CHANGE_NAME|" + _context.Fid + "|" + _context.SVR_alt_name);
		}
		
		// The input background is hidden and the field cleared, so the next edit starts empty.
		FishNameTextInput.GetComponent<Image>().enabled = false;
		FishNameTextInput.text = string.Empty;
	}
}
