/*
 * Presents a newly laid egg and lets the player keep it in the egg list, hatch it straight away or
 * release it. Show loads the egg from GameData.NewEgg only when the popup was not already visible.
 * Update keeps the hatch button's text in step with the countdown each frame. Each action changes
 * the shared game data and the pond's egg, may queue a server action on the current session, and
 * then starts the hide. A confirmation line stored in _textRiserMessage is shown only once the
 * fade-out has ended.
 */
using UnityEngine;
using UnityEngine.UI;

using lib.utils;

public class PopupNewEggClass : PopupBaseClass
{
	/// <summary>
	/// The egg being offered. Show sets it from GameData.NewEgg, and Update and the button handlers
	/// read it until the popup closes.
	/// </summary>
	EggDataClass _eggData;
	[SerializeField] EggClass _egg;

	// data
	[SerializeField] private RipplingButtonClass _addToEggListButton;
	[SerializeField] private RipplingButtonClass _hatchNowButton;
	[SerializeField] private RipplingButtonClass _releaseEggButton;

	[SerializeField] private PossibleOffspringsDiagramClass _offspringsDiagram;

	[SerializeField] private Text _addToEggListText;
	[SerializeField] private Text _hatchNowButtonText;
	[SerializeField] private Text _releaseEggText;

	[SerializeField] private Image _pearlIcon;
	
	/// <summary>
	/// Text shown by OnFadeOutComplete after the popup has faded; null means there is nothing to
	/// show.
	/// </summary>
	string _textRiserMessage;
	string _hatchNowText;
	string _hatchNowForText;
	/// <summary>
	/// Becomes true on the first frame the countdown goes below zero, so the button text and pearl
	/// icon are switched once rather than on every frame.
	/// </summary>
	bool _isEggReady;
	
	protected override void Initialise(){
		_title.text = lib.locale.Loc.T ("Congratulations!\nYou have a new egg.", "IDS_NEW_EGG_TITLE");
		//
		_addToEggListButton.RippleEndEvent = AddToEggListButtonHandler;
		_hatchNowButton.RippleEndEvent = HatchNowButtonHandler;
		_releaseEggButton.RippleEndEvent = ReleaseEggButtonHandler;
		_hatchNowForText = lib.locale.Loc.T ("Hatch now for", "IDS_EGG_DETAIL_HATCH_NOW_FOR");
		_hatchNowText = lib.locale.Loc.T ("Hatch now", "IDS_EGG_DETAIL_HATCH_NOW") + " ";
		_addToEggListText.text = lib.locale.Loc.T ("Add to Egg list", "IDS_NEW_EGG_ADD_TO_EGG_LIST_BUTTON");
		_releaseEggText.text = lib.locale.Loc.T ("Release Egg", "IDS_NEW_EGG_RELEASE_EGG_BUTTON");
		//
		_buttonList.Add(_addToEggListButton);
		_buttonList.Add(_hatchNowButton);
		_buttonList.Add(_releaseEggButton);
		//
		base.Initialise ();
		//
		_offspringsDiagram.SetActive(false);
	}

	protected override System.Collections.IEnumerator Fade(float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete){
		// dirty hack to make sure the general popup fade always completes first
		return base.Fade(inTargetAlpha, inDelay + 0.0004f, inTransitionDuration, inTransition, inOnComplete);
	}
	
	public override void StartHide(float inFadeTime = 0.402f){
		base.StartHide(inFadeTime);
		//
		_offspringsDiagram.SetActive(false);
	}

	public override void Show(float inFadeTime = 0.401f){
		// Captured before base.Show so the check reflects the state before this call. A repeated
		// Show on a visible popup keeps the current egg and its state.
		bool alreadyVisible = isActiveAndEnabled;
		//
		base.Show(inFadeTime);
		//
		if(!alreadyVisible){
			_eggData = GameClass.Obj.GameData.NewEgg;
			_egg.Initialise(_eggData, EggClass.EggMode.INCUBATING);
			_egg.alpha = 1f;
			//
			if(!_pearlIcon.enabled){
				_pearlIcon.enabled = true;
			}
			//
			_isEggReady = false;
			// Run once now so the button text is set for this egg before the first frame.
			Update();
		}
	}
	
	protected override void OnFadeInComplete(){
		base.OnFadeInComplete();
		PondClass.Obj.DestroyMatingWheelAndPositionPond();
		_offspringsDiagram.SetParentData(_eggData.SVR_triggerFishData, _eggData.SVR_partnerData);
		_offspringsDiagram.SetActive(true);
	}
	
	protected override void OnFadeOutComplete(){
		// Cleared after display so that a later close which set no message shows nothing.
		if(_textRiserMessage != null){
			TextRiser.Display(_textRiserMessage);
			_textRiserMessage = null;
		}
		// unable to do until another popup dismissal has passed
		GameClass.Obj.CheckCanAskForPlayerFeedback();
		//
		base.OnFadeOutComplete ();
		//
	}
	
	void Update(){
		if(_eggData != null){
			_egg.FrameUpdate();
			//
			if(_eggData.ClientSecondsRemainingUntilHatch < 0){
				if(!_isEggReady){
					_hatchNowButtonText.text = _hatchNowText;
					_pearlIcon.enabled = false;
					_isEggReady = true;
				}
			}else{
				_hatchNowButtonText.text = _hatchNowForText + " " + _eggData.HatchNowCost + " ";
			}
		}
	}
	
	public void AddToEggListButtonHandler(){
		GameDataClass gameData = GameClass.Obj.GameData;
		// The egg list holds at most 8 eggs. When it is full, the egg stays as the new egg and
		// only an alert is shown.
		if(gameData.EggList.Count < 8){
			gameData.AddEggToList(_eggData);
			gameData.NewEgg = null;
			PondClass.Obj.Egg = null;
			//
			if(gameData.EggList.Count == 8){
				AlertManager.ShowAlertYesNo(lib.locale.Loc.T ("Your egg has been added to the egg list. Your egg list is now full. You will not be able to add more eggs until you hatch or release some. Do you want to go to the egg list now?", "IDS_EGG_LIST_FULL_GOTO_LIST_MESSAGE"), lib.locale.Loc.T ("STOP", "IDS_EGG_LIST_FULL_GOTO_LIST_TITLE"), AlertClass.Type.ALERT_INFO, GotoEggListButtonHandler, GotoPondButtonHandler);
			}else{
				_textRiserMessage = lib.locale.Loc.T ("Your egg has been added to the egg list.", "IDS_NEW_EGG_ADDED_TO_LIST_MESSAGE");
				StartHide(BACKGROUND_FADE_OUT_TIME);
			}
			//
			PondClass.Obj.Header.Show(false);
		}else{
			AlertManager.ShowAlertOk(lib.locale.Loc.T ("You have no more slots in the egg list", "IDS_NEW_EGG_NO_MORE_EGG_SLOTS_MESSAGE"), lib.locale.Loc.T ("STOP", "IDS_EGG_LIST_FULL_GOTO_LIST_TITLE"), AlertClass.Type.ALERT_STOP);
		}
	}

	void GotoEggListButtonHandler(){
		StartHide(BACKGROUND_FADE_OUT_TIME);
		GameController.Obj.screenNavigator.Push("EggList");
	}

	void GotoPondButtonHandler(){
		StartHide(BACKGROUND_FADE_OUT_TIME);
	}
	
	public void HatchNowButtonHandler(){
		if(Application.internetReachability == NetworkReachability.NotReachable){
			GameController.Obj.screenNavigator.ShowNoInternetReachabilityAlert ();
		}else{
			GameDataClass gameData = GameClass.Obj.GameData;
			if(_isEggReady){
				// Hatching needs a free fish slot. Without one, the player is offered a slot to
				// buy and the popup stays open.
				if(gameData.FishSlotCount > gameData.FishList.Count){
					PondSessionClass session = GameClass.Obj.GameData.CurrentSession;
					session.AddAction("HATCH|" + _eggData.Egid);
					// The hatch action is marked for guaranteed delivery, and a communications
					// tick is triggered straight after queuing it.
					session.deliveryType = ServerInterfaceClass.DeliveryType.Guaranteed;
					GameClass.Obj.CommunicationsTickHandler();
					TidyUpAndGoToPond();
				}else{
					GameShopClass.AskBuyFishSlot();
				}
			}else{
				// An egg that is still incubating must be paid for; the pond is updated only when
				// the purchase call returns true.
				if(GameShopClass.BuyHatchNow(gameData.NewEgg)){
					TidyUpAndGoToPond();
				}
			}
		}
	}

	void TidyUpAndGoToPond(){
		GameDataClass gameData = GameClass.Obj.GameData;
		// Must run before NewEgg is cleared below, because it reads the egg from GameData.NewEgg.
		PondClass.Obj.Egg.Initialise(gameData.NewEgg, EggClass.EggMode.HATCH_TO_FISH);
		PondClass.Obj.Egg.LaunchNewEgg(PondClass.Obj, null, null);
		gameData.NewEgg = null;
		StartHide(BACKGROUND_FADE_OUT_TIME);
	}
	
	public void ReleaseEggButtonHandler(){
		AlertManager.ShowAlertYesNo(lib.locale.Loc.T ("This egg will be permanently removed. Do you want to release egg?", "IDS_NEW_EGG_CONFIRM_RELEASE_EGG_MESSAGE"), null, AlertClass.Type.ALERT_WARNING, YesReleaseEggButtonHandler, null);
	}
	
	void YesReleaseEggButtonHandler(){
		AudioClass.Play ("Zen_UI_Trash");
		//
		GameClass.Obj.GameData.CurrentSession.AddAction("NUKE_EGG|" + _egg.Id);
		GameClass.Obj.GameData.NewEgg = null;
		//
		PondClass.Obj.Egg = null;
		_textRiserMessage = lib.locale.Loc.T ("Your egg has been released.", "IDS_NEW_EGG_EGG_RELEASED_MESSAGE");
		StartHide (BACKGROUND_FADE_OUT_TIME);
		PondClass.Obj.Header.Show (false);
	}
}
