/*
 * Shows one egg's incubation details and offers buying an instant hatch, releasing the egg, or
 * hatching it once it is ready. When the panel is activated, SetActive takes the egg from the game
 * data context, sets up the egg display and offspring diagram, and clears a matching egg-ready
 * notification. Update then refreshes the countdown, gauge and hatch cost each frame until the egg
 * becomes ready. Both hatch paths first check network reachability and CanHatchNow. A successful
 * hatch removes the egg from game data, hands it to the pond and navigates there.
 */
using UnityEngine;
using UnityEngine.UI;
using lib;

public class ScreenEggDetailsClass : ScreenPanelBaseClass
{
    [SerializeField]
    private Text _statusLabel;
    [SerializeField]
    private Text _hatchCountdownLabel;
	[SerializeField]
	private GameObject _hatchCountdownProgressBar;
	[SerializeField]
	private Gauge _hatchCountdownProgressBarGauge;
	[SerializeField]
	private EggClass _eggDisplay;
	[SerializeField]
	private PossibleOffspringsDiagramClass _offspringsDiagram;
	[SerializeField]
	private RipplingButtonClass _buyHatchNowButton;
	[SerializeField]
	private RipplingButtonClass _releaseEggButton;
	[SerializeField]
	private RipplingButtonClass _hatchReadyKoiButton;
	[SerializeField]
	private Text _buyHatchNowText;
	[SerializeField]
	private Text _releaseEggText;
	[SerializeField]
	private Text _hatchReadyKoiText;
	/// <summary>
	/// Chooses between the countdown layout and the ready layout; UpdateActiveUI reads it and
	/// Update can switch it to true.
	/// </summary>
	private bool _isEggReady;
	private EggDataClass _eggData;
    private string _hatchNowText;

	public override void SetActive(bool inActive)
	{
		base.SetActive(inActive);
		if (inActive)
		{
			_eggData = GameClass.Obj.GameData.Context as EggDataClass;
			if (_eggData != null)
			{
				_eggDisplay.Initialise(_eggData, EggClass.EggMode.INCUBATING);
				_eggDisplay.alpha = 1;
				_offspringsDiagram.SetParentData(_eggData.SVR_triggerFishData, _eggData.SVR_partnerData);

            	// At activation an egg counts as ready when zero or fewer seconds remain, so an
            	// egg at exactly 0 opens straight into the ready layout.
            	_isEggReady = _eggData.ClientSecondsRemainingUntilHatch > 0 ? false : true;
			}
			InfoPanelControllerClass infoController = ScreenPondClass.Obj.InfoPanelController;
			InfoPanelEggReadyClass eggInfoPanel = infoController.GetFirstInfoPanelOfType(typeof(InfoPanelEggReadyClass)) as InfoPanelEggReadyClass;
			// Only a notification for this particular egg is dismissed; a ready notification for a
			// different egg stays visible.
			if (eggInfoPanel != null && eggInfoPanel.ReadyEggId == _eggData.Egid)
			{
				infoController.RemoveUniqueInfoPanel(typeof(InfoPanelEggReadyClass));
			}
			UpdateActiveUI();
		}

		if (_offspringsDiagram != null)
		{
			_offspringsDiagram.SetActive(inActive);
		}
	}

    protected override void Initialise()
    {
        _headerTitle = (lib.locale.Loc.T("Egg", "IDS_EGG_DETAIL_HEADER"));
        base.Initialise();

        // The trailing space separates this prefix from the cost that Update appends every frame.
        _hatchNowText = (lib.locale.Loc.T("Hatch now for", "IDS_EGG_DETAIL_HATCH_NOW_FOR")) + " "; 

        _buyHatchNowButton.RippleEndEvent = new UnityEngine.Events.UnityAction(BuyHatchNowButtonTriggered);
			
		_releaseEggText.text = (lib.locale.Loc.T("Release Egg", "IDS_EGG_DETAIL_RELEASE_EGG"));
		_releaseEggButton.RippleEndEvent = new UnityEngine.Events.UnityAction(ReleaseEggButtonTriggered);
			
		_hatchReadyKoiText.text = (lib.locale.Loc.T("Hatch Koi", "IDS_EGG_DETAIL_HATCH_KOI"));
		_hatchReadyKoiButton.RippleEndEvent = new UnityEngine.Events.UnityAction(HatchReadyKoiButtonTriggered);
    }


    private void UpdateActiveUI()
    {
    	_hatchCountdownLabel.gameObject.SetActive(!_isEggReady);
    	_hatchCountdownProgressBar.SetActive(!_isEggReady);
    	_buyHatchNowButton.gameObject.SetActive(!_isEggReady);
    	// The parent is toggled rather than the button so that the button's container, which holds
    	// its text, shows or hides as one unit.
    	_hatchReadyKoiButton.transform.parent.gameObject.SetActive(_isEggReady);
			
		_statusLabel.text = _isEggReady ? (lib.locale.Loc.T("This egg is ready to hatch", "IDS_EGG_DETAILS_EGG_READY")) :
			(lib.locale.Loc.T("This egg will hatch in", "IDS_EGG_DETAIL_HATCHING"));
    }
			

	private void Update()
	{
		if (_eggData != null)
		{
			_eggDisplay.FrameUpdate();

			// Update treats the egg as ready only once the remaining seconds drop below zero, and
			// the layout is rebuilt just once on that change.
			if (_isEggReady || _eggData.ClientSecondsRemainingUntilHatch < 0)
			{
				if (!_isEggReady)
				{
					_isEggReady = true;
        			UpdateActiveUI();
				}
			}
			else
			{
				//Countdown string
				_hatchCountdownLabel.text = (lib.utils.Common.DelayToFullString(_eggData.ClientSecondsRemainingUntilHatch+1));
				
				//Count up gauge number
				_hatchCountdownProgressBarGauge.Value = _eggData.PercentageOfIncubationComplete;

				//Hatch now for cost
                _buyHatchNowText.text = _hatchNowText + _eggData.HatchNowCost + " ";
        	}
		}
	}

	public void BuyHatchNowButtonTriggered()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameController.Obj.screenNavigator.ShowNoInternetReachabilityAlert();
            return;
        }
		
		if (!CanHatchNow())
		{
			return;
		}
		
        // The egg is only cleared and the pond shown when the shop reports a successful purchase.
        bool success = GameShopClass.BuyHatchNow(_eggData);
        if (success)
        {
        	TidyUpAndGoToPond();
        }
	}
			

	public void ReleaseEggButtonTriggered()
	{
        AlertManager.ShowAlertYesNo(
            lib.locale.Loc.T("This egg will be permanently removed. Do you want to release egg?", "IDS_CONFIRM_RELEASE_EGG_MESSAGE"),
            null,
            AlertClass.Type.ALERT_WARNING,
			new UnityEngine.Events.UnityAction(YesReleaseEggButtonHandler));
	}

	private void YesReleaseEggButtonHandler()
	{
		// The release is queued as a session action before the local copy is deleted; _eggData
		// still holds the egg, so its Egid can be read afterwards.
		GameClass.Obj.GameData.CurrentSession.AddAction("NUKE_EGG|" + _eggData.Egid);
		GameClass.Obj.GameData.DeleteEgg(_eggData.Egid);

		ClearEggNotification(_eggData.Egid);
		
		// Once the egg is gone this screen has nothing to show, so it is popped from the
		// navigator.
		GameController.Obj.screenNavigator.Pop();
	}
			

	public void HatchReadyKoiButtonTriggered()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameController.Obj.screenNavigator.ShowNoInternetReachabilityAlert();
            return;
        }

		if (!CanHatchNow())
		{
			return;
		}

        GameDataClass gameData = GameClass.Obj.GameData;
		// A free fish slot is required, e.g. 6 slots holding 6 fish fails this check and the
		// player is offered a slot purchase instead.
		if (gameData.FishSlotCount > gameData.FishList.Count) 
		{
	
			PondSessionClass session = GameClass.Obj.GameData.CurrentSession;
			session.AddAction ("HATCH|"+_eggData.Egid);
			// The delivery type is set on the session before the communications tick is run at
			// once, so the HATCH action goes out with it.
			session.deliveryType = ServerInterfaceClass.DeliveryType.Guaranteed;
			
			GameClass.Obj.CommunicationsTickHandler();
			
			TidyUpAndGoToPond();
		}
		else
		{
			GameShopClass.AskBuyFishSlot();
		}
	}

	private void TidyUpAndGoToPond()
	{
		GameClass.Obj.GameData.DeleteEgg(_eggData.Egid);
		ClearEggNotification(_eggData.Egid);

		// The pond receives the egg object this screen still holds, even though it has just been
		// removed from game data.
		PondClass.Obj.EggToHatch = _eggData;

		GameController.Obj.screenNavigator.Push("Pond");
        // After pushing the pond, the stack is rewritten so that going back from the pond leads to
        // the main menu and not to this screen.
        GameController.Obj.screenNavigator.RewriteStack(new string[] { "MainMenu", "Pond" });
	}
			
	private void ClearEggNotification(int inEggId)
	{
		//Clear any egg ready notification
        InfoPanelControllerClass infoController = ScreenPondClass.Obj.InfoPanelController;
		InfoPanelEggReadyClass eggInfoPanel = infoController.GetFirstInfoPanelOfType(typeof(InfoPanelEggReadyClass)) as InfoPanelEggReadyClass;
		if (eggInfoPanel != null && eggInfoPanel.ReadyEggId == inEggId)
        {
			infoController.RemoveUniqueInfoPanel(typeof(InfoPanelEggReadyClass));
        }
	}

	/// <summary>
	/// Returns false and shows a stop alert when hatching would clash with the pond's current
	/// state. A partner fish whose mating has not been triggered is checked first, so its message
	/// takes priority over the one for an egg already in the pond.
	/// </summary>
	private bool CanHatchNow()
	{
        string warningText = null;

		PondClass pond = PondClass.Obj;
		if (pond.PartnerFish != null && !pond.PartnerFish.MatingTriggered)
		{
			warningText = lib.locale.Loc.T("Cannot hatch while a potential mate is in the pond.", "IDS_CANNOT_HATCH_KOI_MATING");
		}
		else if (pond.Egg != null)
		{
			warningText = lib.locale.Loc.T("Cannot hatch while another egg is in the pond.", "IDS_CANNOT_HATCH_ANOTHER_EGG");
		}

		if (warningText != null)
        {
            AlertManager.ShowAlertOk(
                warningText,
                lib.locale.Loc.T("Cannot hatch Koi now!", "IDS_CANNOT_HATCH_KOI_TITLE"),
                AlertClass.Type.ALERT_STOP,
                null);
            return false;
		}
		
		return true;
	}
}
