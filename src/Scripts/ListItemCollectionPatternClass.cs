/*
 * Row for one fish pattern in the collection: it shows the name, the rarity, the collected colours
 * out of the total, the rewards and the ticks. Tapping opens the colours screen for the pattern
 * when any colour is owned, passing the data through the game context.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using lib.locale;
using lib.utils;
using SimpleJSON;

public class ListItemCollectionPatternClass : ListItemFishBaseClass {
	[SerializeField]
	protected Text _completionLabel;
	[SerializeField]
	protected Text _rarityLabel;
	[SerializeField]
	protected Text _fishNameLabel;
	[SerializeField]
	protected	Image _completionTick;
	[SerializeField]
	protected	Image _gotoFishImage;
	[SerializeField]
	protected	Image _redDot;

	#region Main Logic
	public override void Initialise() {
		base.Initialise();
		ButtonEvent.AddListener(ButtonTriggeredHandler);
	}

	public override void RunTimeReset() {
		ListItemDataPatternClass data = Data as ListItemDataPatternClass;
		if (data == null) {
			return;
		}

		int patIndex = data.Index;
		uint ownedPatternMask = data.PatternMask;
		bool showRareLetter = data.Rare;

		_fishNameLabel.text = FishNamesClass.PatternName(patIndex);
		_rarityLabel.text = (showRareLetter ? Loc.T("rare", "IDS_RARE") : Loc.T("common", "IDS_COMMON")) + " ";

		if (ownedPatternMask > 0) {
			// Shows the fish in fixed colours picked by rarity, and only when at least one mask
			// bit is set.
			int colBaseIndex = showRareLetter ? 3 : 0;
			int colSpotIndex = showRareLetter ? 7 : 3;
			CreateFishFromColourAndPatternIndex(patIndex, colBaseIndex, colSpotIndex, 11, false, false);
		}

		// Counts only the bits that belong to this rarity; for example, a common mask of 0x13
		// masks to 0x03, giving 2.
		int collectedCols = Common.NumberOfSetBits(data.PatternMask & (showRareLetter ? 0xF0F0F0F0 : 0x0F0F0F0F));
		int totalCols;
		if(data.Rare) {
			// Rare total is base colours times spot colours less 4; common total is base colours
			// times 4.
			totalCols = GeneticsClass.BASE_COLOURS.Length * (GeneticsClass.SPOT_COLOURS.Length - 4);
		} else {
			totalCols = GeneticsClass.BASE_COLOURS.Length * 4;
		}
		_completionLabel.text = collectedCols + "/" + totalCols;
		_gotoFishImage.gameObject.SetActive(collectedCols < totalCols);
		_completionTick.gameObject.SetActive(collectedCols == totalCols);

		UpdateRewardIcons(data.Index, data.Rare, (collectedCols == totalCols));

		// A just-completed pattern shows the goto image and red dot instead of the tick, whatever
		// the counts; the flag is not cleared here.
		if (data.JustCompleted) {
			_completionTick.gameObject.SetActive(false);
			_gotoFishImage.gameObject.SetActive(true);
			_redDot.gameObject.SetActive(true);

		} else if (_redDot.gameObject.activeSelf) {
			_redDot.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Key is "pattern", then Rare or Common, then the index padded by Common.ZeroPad to width 2.
	/// If it is missing, the rarity default is used, then patternDefault.
	/// </summary>
	protected void UpdateRewardIcons(int inPatternIndex, bool inRare, bool inCollected) {
		string rewardKey = "pattern" + (inRare ? "Rare" : "Common") + Common.ZeroPad(inPatternIndex, 2);
		JSONNode rewards = GameClass.Obj.PondData["rewards"];
		JSONNode rewardData = null;
		if(rewards.ContainsKey(rewardKey)) {
			rewardData = rewards[rewardKey];
		}
		else if(inRare && rewards.ContainsKey("patternRareDefault")) {
			rewardData = rewards["patternRareDefault"];
		}
		else if(!inRare && rewards.ContainsKey("patternCommonDefault")) {
			rewardData = rewards["patternCommonDefault"];
		}
		else {
			rewardData = rewards["patternDefault"];
		}

		if(rewardData != null) {
			_rewardsPanel.UpdateRewardIcons(rewardData);
			_rewardsPanel.SetAlpha(inCollected ? 1 : 0.3f);
		}
	}

	#region Handlers
	void ButtonTriggeredHandler() {
		uint patternMask = ((ListItemDataPatternClass)Data).PatternMask;
		if(patternMask > 0) {
			// The context is set before the push so the colours screen can read which pattern was
			// chosen.
			GameClass.Obj.GameData.Context = Data;
			GameController.Obj.screenNavigator.Push("CollectionColours");
		}
	}
	#endregion
	#endregion
}
