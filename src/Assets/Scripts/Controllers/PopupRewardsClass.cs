/*
 * Shows the rewards earned for an ascension or for a completed pattern or dragon collection,
 * driven by the DataRewardClass stored in GameData.Context. The static
 * ShowPopupRewardsForCollectionCompletion writes that context and opens the matching popup. Show
 * rebuilds the fish or dragon display and the reward icons when the popup was hidden or the
 * context has changed. CloseButtonHandler then decides what follows: a pending dragon collection
 * popup, the collector's pattern unlock popup or the fish list.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using SimpleJSON;
using lib.utils;

public class PopupRewardsClass : PopupBaseClass
{
	/// <summary>
	/// The context currently displayed. Show compares it by reference with GameData.Context to
	/// detect a new reward.
	/// </summary>
	protected DataRewardClass _context;
#region Data
	[SerializeField] protected FishAnimationClass _fish;
	[SerializeField] protected DragonImageClass _dragon;
	protected Sprite _dragonTexture;
	protected Image _subjectDisplay;
	[SerializeField] protected Text _rewardsLabel;
	[SerializeField] protected RewardsPanelClass _rewardsPanel;
	[SerializeField] protected RipplingButtonClass _continueButton;
#endregion
	
	protected override void Initialise(){
		_title.text = lib.locale.Loc.T ("Congratulations!", "IDS_REWARDS_POPUP_CONGRATULATIONS");
		base.Initialise ();

		_rewardsLabel.text = lib.locale.Loc.T ("Rewards", "IDS_REWARDS");
		_continueButton.GetComponentInChildren<Text>().text = lib.locale.Loc.T ("Continue", "IDS_CONTINUE");
		_continueButton.RippleEndEvent = CloseButtonHandler;
	}

	protected override System.Collections.IEnumerator Fade(float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete){
		// dirty hack to make sure the general popup fade always completes first
		return base.Fade(inTargetAlpha, inDelay + 0.0005f, inTransitionDuration, inTransition, inOnComplete);
	}
	
	public override void Show(float inFadeTime = 0.401f){
		bool alreadyVisible = isActiveAndEnabled;
		//
		base.Show(inFadeTime);
		//
		if ((!alreadyVisible) || (_context != GameClass.Obj.GameData.Context)) {
			_context = (DataRewardClass)GameClass.Obj.GameData.Context;
			// Reset the state as we have a new context.
			_fish.gameObject.SetActive (false);
			_dragon.gameObject.SetActive (false);
			//
			CreateComponents();
		}
	}
	
	public override void StartHide(float inFadeTime = 0.402f){
		_fish.gameObject.SetActive(false);
		base.StartHide (inFadeTime);
	}
	
	public static void ShowPopupRewardsForCollectionCompletion(bool inIsDragon, uint inPatternIndex, bool inIsRare) {
		// we want to show a popup with information on this completed collection
		DataRewardClass dataReward = new DataRewardClass ();
		// Builds a type key from 'dragon' or 'pattern', then 'Rare' or 'Common', then the index
		// passed through ZeroPad. CreateComponents and GetRewardsData read this key back.
		dataReward.Type = ((inIsDragon)?"dragon":"pattern")+((inIsRare)?"Rare":"Common")+lib.utils.Common.ZeroPad((int)inPatternIndex, 2);
		dataReward.PatternIndex = (int)inPatternIndex;
		GameClass.Obj.GameData.Context = dataReward;
		//
		if (inIsDragon) {
			PopupRewardsClass popupShowDragon = GameController.Obj.GetPopup ("DragonCollectionRewards")as PopupRewardsClass;
			if (popupShowDragon != null) {
				popupShowDragon.Show (0f);
			}
		} else {
			PopupRewardsClass popupShowPatterns = GameController.Obj.GetPopup ("Rewards") as PopupRewardsClass;
			if (popupShowPatterns != null) {
				popupShowPatterns.Show (DEFAULT_FADE_IN_TIME);
			}
		}
		
	}
	
	protected void CreateComponents(){
		if (_context == null || ((string)_context.Type) == null)
			return;

		string type = _context.Type;

		// Types are matched by substring: 'Rare' anywhere marks rarity, and 'pattern' or 'dragon'
		// must start the string. For example, a type beginning 'dragonRare' takes the dragon
		// collection branch with isRare true.
		bool isRare = (type.IndexOf ("Rare") >= 0);
			
		if (type == "ascension") {
			CreateComponentsForAscension ();
		} else if (type.IndexOf("pattern") == 0) {
			CreateComponentsForCollection (_context.PatternIndex, isRare);
		} else if (type.IndexOf("dragon") == 0) {
			CreateComponentsForDragonCollection (_context.PatternIndex, isRare);
		}
		// The whole type string is the key for the rewards data, so icons are built for any type,
		// even one that matches no branch above.
		CreateRewardIcons (type);
	}

	protected void CreateComponentsForAscension(){
		_subtitle.text = lib.locale.Loc.T ("Your koi has ascended to a dragon.", "IDS_REWARDS_POPUP_KOI_ASCENDED");
		_dragon.Pattern.sprite = _context.DragonTexture;
		_dragon.Base.color = _context.BaseColor;
		_dragon.Pattern.color = _context.PatternColor;
		_dragon.gameObject.SetActive(true);
	}
	
	protected void CreateComponentsForCollection(int inPatternIndex, bool inIsRare){
		// An index outside the pond's pattern count leaves the fish hidden and the subtitle
		// unchanged.
		if ((inPatternIndex >= 0) && (inPatternIndex < GameClass.Obj.PondData["numberOfSkinPatterns"].AsInt)) {
			string patternName = FishNamesClass.PatternName (inPatternIndex);
			_subtitle.text = lib.locale.Loc.T ("The '" + patternName + "' collection is now complete.", "IDS_REWARDS_POPUP_COLLECTION_COMPLETED", patternName);

			// Rare uses colour indices 3 and 7 and common uses 0 and 3, the same pairs used for
			// the dragon colours below.
			_fish.Initialise(inPatternIndex, (inIsRare)?3:0, (inIsRare)?7:3, false, false, true);
			_fish.gameObject.SetActive(true);
		}
	}
	
	protected void CreateComponentsForDragonCollection(int inPatternIndex, bool inIsRare){
		if (inPatternIndex >= 0 && inPatternIndex < GameClass.Obj.PondData["numberOfSkinPatterns"].AsInt) {
			string patternName = FishNamesClass.PatternName(inPatternIndex);
			_subtitle.text = lib.locale.Loc.T ("The '" + patternName + "' dragon collection is now complete.", "IDS_REWARDS_POPUP_DRAGON_COLLECTION", patternName);
			
			_dragon.Base.color = GeneticsClass.BASE_COLOURS[(inIsRare) ? 3 : 0];
			_dragon.Pattern.color = GeneticsClass.SPOT_COLOURS[(inIsRare) ? 7 : 3];
			_dragon.Pattern.sprite = AssetBundles.AssetBundleManager.LoadAssetVariant<Sprite>("server_zkskins", "dragonSkin" + lib.utils.Common.ZeroPad(inPatternIndex, 2));

			_dragon.gameObject.SetActive(true);
		}
	}
	
	protected void CreateRewardIcons(string inContextType){
		JSONNode rewardSignifier = GameClass.Obj.GameData.GetRewardsData(inContextType);
		_rewardsPanel.UpdateRewardIcons(rewardSignifier);
	}

#region button triggers
	protected void SeeRankingsButtonTriggered() {
		GameController.Obj.screenNavigator.Push ("Ranking");
	}

	private void GotoFishScreen(){
		GameController.Obj.screenNavigator.PushImmediate ("FishList");
		// The stack is rewritten so that going back from the fish list lands on the main menu.
		GameController.Obj.screenNavigator.RewriteStack (new string[2] {"MainMenu", "FishList"});
	}

	private void RestorePond(){
		PondClass pond = PondClass.Obj;
		pond.Header.Show (true);
		pond.InfoPanelController.gameObject.SetActive (true);
		pond.GemCraftingButtonController.GameplayVisible = true;
		pond.Fish.alpha = 1f;
		pond.Fish.StopSwimmingUpward ();
	}

	private void RemoveAscensionCutscene(){
		CutsceneAscensionClass cutscene = _context.Cutscene;
		cutscene.Dispose ();
	}

	/// <summary>
	/// Means you want to dismiss the popup, in our case after done with the rewards.
	/// (Therefore, triggered by the Continue button and X button and ...)
	/// </summary>
	protected override void CloseButtonHandler() {
		string type = _context.Type;
		//
		if (type == "ascension") {
			RestorePond ();
			RemoveAscensionCutscene ();

			// Recently completed dragon collections are stored as PatternIndex * 2, plus 1 if
			// rare. For example, pattern 5 rare gives 11 and pattern 5 common gives 10.
			int completedDragonCollectionIndex = GameClass.Obj.GameData.DragonCollectionsRecentlyCompleted.IndexOf ((int)(_context.PatternIndex * 2 + (_context.IsRare ? 1 : 0)));
			if (completedDragonCollectionIndex >= 0) {
				bool isRare = _context.IsRare;
				uint patternIndex = (uint)_context.PatternIndex;
				// This replaces GameData.Context and opens the dragon collection popup. The early
				// return skips the fish screen and collector checks below, and the list is cleared
				// after use.
				ShowPopupRewardsForCollectionCompletion (true, patternIndex, isRare);
				//
				base.CloseButtonHandler ();
				GameClass.Obj.GameData.DragonCollectionsRecentlyCompleted.Clear ();
				return;
			}
		}
		
		// With no collector's pattern pending, ascension and dragon rewards lead to the fish list,
		// while pattern rewards just close.
		if (GameClass.Obj.GameData.CollectorsPatternIndexRecentlyUnlocked.Count == 0) {
			if (type == "ascension" || type.IndexOf ("dragon") == 0) {
				GotoFishScreen ();
			}
		} else {
			GameController.Obj.GetPopup (typeof(PopupUnlockCollectorsPatternClass)).Show (0);
		}
		//
		base.CloseButtonHandler ();
	}
#endregion
}
