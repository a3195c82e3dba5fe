/*
 * Shows the popup announcing a newly unlocked Collector's Koi pattern. Each time it is shown, it
 * takes the most recently unlocked pattern index from game data, clears that list, and displays
 * the pattern's name and an animated fish. The Yes and No ripple buttons are wired in Initialise,
 * and each hides the popup after setting up navigation. Yes opens the Collector's pattern shop,
 * while No opens the fish list only for some reward contexts.
 */
using lib.locale;
using lib.utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupUnlockCollectorsPatternClass : PopupBaseClass {
	#region Internal vars

	[SerializeField] private Text _fishNameLabel;
	[SerializeField] private Text _nextScreenLabel;
	[SerializeField] private Text _yesText;
	[SerializeField] private Text _noText;
	[SerializeField] private RipplingButtonClass _yesButton;
	[SerializeField] private RipplingButtonClass _noButton;
	[SerializeField] private FishAnimationClass _fish;

	/// <summary>
	/// Pattern index read from game data on the latest Show; only InitializePatternDetails writes
	/// it.
	/// </summary>
	private int _patternIndex;

	#endregion

	#region Initialisation

	protected override void Initialise()
	{
        _title.text = Loc.T("Congratulations!", "IDS_REWARDS_POPUP_CONGRATULATIONS");
        _subtitle.text = Loc.T("You have unlocked a Collector's Koi pattern.", "IDS_UNLOCK_COLLECTORS_LABEL");

		base.Initialise();

		_yesButton.RippleEndEvent = YesButtonTriggeredHandler;
		_noButton.RippleEndEvent = NoButtonTriggeredHandler;

        _nextScreenLabel.text = Loc.T("Would you like to go to the Koi Shop\nto see the Collector's Koi list now?", "IDS_GO_TO_COLLECTORS_ALERT");
        _yesText.text = Loc.T("Yes", "IDS_YES");
        _noText.text = Loc.T("No", "IDS_NO");
	}

	protected override IEnumerator Fade(float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete)
	{
		return base.Fade(inTargetAlpha, inDelay + 0.0008f, inTransitionDuration, inTransition, inOnComplete);
	}

	#endregion

	#region Display control

	public override void Show(float inFadeTime = 0.401f)
	{
		base.Show(inFadeTime);
		// Runs after the base show, so the name and fish are refilled from game data every time
		// the popup opens.
		InitializePatternDetails();
	}

	public override void StartHide(float inFadeTime = 0.402f)
	{
		// The fish is switched off before the fade starts, so it is already gone while the popup
		// fades out; InitializePatternDetails switches it back on at the next Show.
		_fish.gameObject.SetActive(false);
		base.StartHide(inFadeTime);
	}

	#endregion

	#region Panel controls

	private void InitializePatternDetails()
	{
		List<int> used = GameClass.Obj.GameData.CollectorsPatternIndexRecentlyUnlocked;
		// Only the last entry is shown and the whole list is then cleared, so any earlier entries
		// are not shown here; the list must hold at least one entry, since an empty list gives
		// index -1 and throws.
		_patternIndex = used[used.Count - 1];
		GameClass.Obj.GameData.CollectorsPatternIndexRecentlyUnlocked.Clear();

        _fishNameLabel.text = FishNamesClass.PatternName(_patternIndex);

		_fish.Initialise(_patternIndex, 0, 3, false, false, true, 0f);
		_fish.gameObject.SetActive(true);
	}

	public void YesButtonTriggeredHandler()
	{
		GameController.Obj.screenNavigator.PushImmediate("ShopChooseCollectorsPattern");
		// The stack is rewritten after the push, so backing out of the shop screen leads to Shop
		// and then MainMenu.
		GameController.Obj.screenNavigator.RewriteStack(new [] { "MainMenu", "Shop", "ShopChooseCollectorsPattern" });

		StartHide(BACKGROUND_FADE_OUT_TIME);
	}

	public void NoButtonTriggeredHandler()
	{
		DataRewardClass context = (DataRewardClass)GameClass.Obj.GameData.Context;
		String rewardType = String.Empty;
		// A null context leaves rewardType empty, which matches neither test below; a context of
		// any other type makes the cast above throw.
		if (context != null) {
			rewardType = context.Type;
		}

		// IndexOf returning 0 means the type begins with "dragon"; every other type, including an
		// empty one, only hides the popup.
		if (rewardType.IndexOf("dragon") == 0 || rewardType == "ascension") {
			GameController.Obj.screenNavigator.PushImmediate("FishList");
			GameController.Obj.screenNavigator.RewriteStack(new [] { "MainMenu", "FishList" });
		}

		StartHide(BACKGROUND_FADE_OUT_TIME);
	}

	#endregion
}
