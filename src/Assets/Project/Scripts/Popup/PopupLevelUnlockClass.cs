/*
 * Runs the level-unlock popup, which builds crafting rows from the current fish's gem progress
 * data. Each row shows one or two inputs with collected/needed counts, a result item and a Craft
 * or Activate button. Show reads the progress data and builds the rows through UpdateEquationRows
 * and GetPrefabBase. A button press goes through CraftButtonTriggeredHandler to
 * ProcessCraftButtonPress, which crafts, plays a sound, flies a translucent copy of the result to
 * the row that consumes it, and re-checks completion. The first portal craft sets _portalCrafted,
 * and OnFadeOutComplete reads it to tell the pond; banner and interstitial ads are handled on
 * fade-in and hide.
 */
using lib.locale;
using lib.utils;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupLevelUnlockClass : PopupBaseClass	{
	/// <summary>
	/// One panel per possible row, indexed by row number in UpdateEquationRows, so it needs at
	/// least as many entries as the progress data has rows.
	/// </summary>
	[SerializeField] private List<CraftPanelClass>	_unlockEquationRowList;
	/// <summary>
	/// Portal level copied from the fish genetics in Show; used as the GemsData key and in the
	/// portal symbol texture name.
	/// </summary>
	private int						_levelToShow;
	/// <summary>
	/// Flying gem copies still animating; StartHide destroys any that remain.
	/// </summary>
	private List<RectTransform>		_gemCloneList;
	private GemProgressDataClass 	_gemProgressData;
	/// <summary>
	/// Snapshot of PortalCrafted taken in Show; ProcessCraftButtonPress compares it with the live
	/// data to catch the first portal craft.
	/// </summary>
	private bool					_portalCrafted = false;

	/// <summary>
	/// Length of the arrival pulse, and how long AnimateCraftedGem waits before destroying its
	/// copy.
	/// </summary>
	private const float PULSE_TIME = 0.5f;	// In Seconds




	protected override void Initialise()
	{
		_title.text = Loc.T("Catch prey, craft them into gems,\nactivate the symbol and expand the pond", "IDS_UNLOCK_NEXT_LEVEL_TITLE");

		base.Initialise();

		// Created once here; StartHide and AnimateCraftedGem only remove entries from it.
		_gemCloneList = new List<RectTransform>();
		for (int rowIndex = 0; rowIndex < _unlockEquationRowList.Count; rowIndex++)
		{
			Button button = _unlockEquationRowList[rowIndex].CraftButton;
			// The captured button is a new local on each iteration, so each listener passes its
			// own button; the handler finds the row from that button's parent panel.
			button.onClick.AddListener(delegate { this.CraftButtonTriggeredHandler(button); });
		}
	}


	protected override IEnumerator Fade(float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete)
	{
		// Delays the start of every fade by a tenth of a millisecond, then defers to the base
		// fade.
		return base.Fade(inTargetAlpha, inDelay + 0.0001f, inTransitionDuration, inTransition, inOnComplete);
	}


	protected override void OnFadeInComplete()
	{
		// Paying players have any banner destroyed. Other players see it at once if it is loaded;
		// otherwise a reload is requested after a failed load, and the popup waits for
		// OnBannerLoaded.
		if (GameClass.Obj.FlagPayingPlayer)
		{
			AdsManager.Obj.BannerDestroy();
		}
		else
		{
			AdsManager adManager = AdsManager.Obj;

			Common.OutputAppendText("TryShowBannerAd()", 4096u);
			if (adManager.IsBannerAvailable())
			{
				ShowBannerAd();
			}
			else
			{
				if (adManager.BannerFailedToLoad())
				{
					Common.OutputAppendText("TryShowBannerAd() _adBanner == null", 4096u);
					AdsManager.Obj.BannerLoadAd();
				}

				// StartHide removes this with a new delegate that compares equal by target and
				// method, so a banner loading after hide is not shown by this popup.
				AdsManager.Obj.OnBannerLoaded += new System.EventHandler(this.AdLoadedHandler);
			}
		}

		base.OnFadeInComplete();
	}


	protected override void OnFadeOutComplete()
	{
		// Clear copiesCraftVector2
		for (int rowIndex = 0; rowIndex < _unlockEquationRowList.Count; rowIndex++)
		{
			CraftPanelClass row = _unlockEquationRowList[rowIndex];
			// UpdateEquationRows appends to SlotImages on every Show, so the images are destroyed
			// and the list cleared here; otherwise a second Show would stack duplicates in the
			// slots.
			for (int listIndex = row.SlotImages.Count - 1; listIndex >= 0; listIndex--)
			{
				Destroy(row.SlotImages[listIndex]);
			}
			row.SlotImages.Clear();

			// Every panel is hidden, and Show reactivates only the rows the progress data has.
			_unlockEquationRowList[rowIndex].gameObject.SetActive(false);
		}

		if (_portalCrafted)
		{
			// The pond is told about the portal only after the fade-out finishes.
			PondClass pond = PondClass.Obj;
			pond.GemPortalCreated();
		}

		ScreenPondClass.Obj.header.DelayedChoosePreyHint(1.0f);

		base.OnFadeOutComplete();
	}


	public override void Show(float inFadeTime = 0.401f)
	{
		base.Show(inFadeTime);

		// Get current fish for portalLevel and gems to Craft, craftedGemsAndSymbols
		// AND which are already crafted
		GeneticsClass genetics = PondClass.Obj.Fish.Genetics;
		// Progress data, portal state and level must be captured before the rows are built,
		// because GetPrefabBase and the button pulsing read them.
		_gemProgressData = genetics.Gems;
		_portalCrafted = _gemProgressData.PortalCrafted;
		_levelToShow = genetics.PortalLevel;

		// All buttons are turned on here, and CheckRowCompleted then hides the buttons of
		// completed rows.
		SetButtonsActive(true);
		SetButtonsInteractable(true);
		UpdateEquationRows();
	}


	public override void StartHide(float inFadeTime = 0.402f)
	{
		foreach (RectTransform rect in _gemCloneList)
		{
			Destroy(rect.gameObject);
		}
		_gemCloneList.Clear();

		// Disabled so no craft can start during the fade-out.
		SetButtonsInteractable(false);

		AdsManager.Obj.OnBannerLoaded -= new System.EventHandler(this.AdLoadedHandler);	// Just in case in the very rare case it DIDN'T load
		TryShowInterstitial();
		HideBannerAd();

		base.StartHide(inFadeTime);
	}


	private void SetButtonsActive(bool inIsActive)
	{
		for (int rowIndex = 0; rowIndex < _unlockEquationRowList.Count; rowIndex++)
		{
			_unlockEquationRowList[rowIndex].CraftButton.gameObject.SetActive(inIsActive);
		}
	}


	private void SetButtonsInteractable(bool inIsInteractable)
	{
		for (int rowIndex = 0; rowIndex < _unlockEquationRowList.Count; rowIndex++)
		{
			_unlockEquationRowList[rowIndex].CraftButton.interactable = inIsInteractable;
		}
	}


	private void UpdateEquationRows()
	{
		// The number of rows comes from the progress data, not from the panel list.
		int rowCount = _gemProgressData.length;

		for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
		{
			// Get info for that row
			bool hasSecond = _gemProgressData.RowHasSecond(rowIndex);

			CraftPanelClass currentRow = _unlockEquationRowList[rowIndex];
			currentRow.gameObject.SetActive(true);
			currentRow.Index = rowIndex;

			// Glowline
			currentRow.Glowline.enabled = (rowIndex != rowCount - 1);

			// A single-input row puts its only item in Slot02 and hides Slot01 and the plus sign,
			// so a row of "3 prey to gem" shows one item labelled "x/3" in the second position.
			GameObject parent = (hasSecond) ? currentRow.Slot01 : currentRow.Slot02;
			GameObject data01 = GetPrefabBase(_gemProgressData.ItemTypeForRow(rowIndex, true), _gemProgressData.ItemIDForRow(rowIndex, true), parent.transform);
			currentRow.SlotImages.Add(data01);
			currentRow.ImagePlus.SetActive(hasSecond);
			currentRow.Slot01.SetActive(hasSecond);

			// For collected/count UI
			int collected = _gemProgressData.ItemCollectedForRow(rowIndex, true);
			int nededCount = _gemProgressData.ItemCountForRow(rowIndex, true);


			if (hasSecond)
			{
				currentRow.Data01 = data01;
				currentRow.Count01.text = collected + "/" + nededCount;
				// GetRowLabelColour gives one colour when the input is short of its count and
				// another once it is met.
				currentRow.Count01.color = GetRowLabelColour(collected < nededCount);


				GameObject data02 = GetPrefabBase(_gemProgressData.ItemTypeForRow(rowIndex, false), _gemProgressData.ItemIDForRow(rowIndex, false), currentRow.Slot02.transform);
				currentRow.SlotImages.Add(data02);
				currentRow.Data02 = data02;

				// For collected/count UI
				int second_collected = _gemProgressData.ItemCollectedForRow(rowIndex, false);
				int second_nededCount = _gemProgressData.ItemCountForRow(rowIndex, false);
				currentRow.Count02.text = second_collected + "/" + second_nededCount;
				currentRow.Count02.color = GetRowLabelColour(second_collected < second_nededCount);
			}
			else
			{
				// In a single-input row Data02 holds the lone input, and its count goes to
				// Count02.
				currentRow.Data02 = data01;
				currentRow.Count02.text = collected + "/" + nededCount;
				currentRow.Count02.color = GetRowLabelColour(collected < nededCount);
			}

			// RESULT
			GemLevelRowResultDataClass resultData = _gemProgressData.ResultDataForRow(rowIndex);
			GameObject result = GetPrefabBase(resultData.type, resultData.id, currentRow.Slot03.transform);
			currentRow.SlotImages.Add(result);
			currentRow.Data03 = result;

			// SET UP BUTTONS
			PulsingButtonClass currentButton = currentRow.CraftButton;
			Text textObj = currentButton.GetComponentInChildren<Text>();
			// Rows producing a portal get the Activate label and the button name "Activate", which
			// CraftButtonTriggeredHandler tests before showing its warning.
			if (resultData != null && resultData.type == GemItemType.portal)
			{
				textObj.text = Loc.T("Activate", "IDS_UNLOCK_LEVEL_ACTIVATE_BUTTON");
				currentButton.name = "Activate";
			}
			else
			{
				textObj.text = Loc.T("Craft", "IDS_UNLOCK_LEVEL_CRAFT_BUTTON");
				currentButton.name = "Craft";
			}

			// The button pulses only while the row can be crafted and no portal has been crafted
			// yet.
			currentButton.SetPulsing(_gemProgressData.CanCraftRow(rowIndex) && !_portalCrafted);

			CheckRowCompleted(rowIndex);
		}
	}


	/// <summary>
	/// Creates the UI image for a prey, gem or portal item and places it at the slot's local
	/// origin. Any other type leaves inst null, so the SetParent call below throws.
	/// </summary>
	private GameObject GetPrefabBase(GemItemType inType, int inID, Transform inParent)
	{
		GameObject inst = null;

		if (inType == GemItemType.prey)
		{
			inst = PrefabInstantiator.Obj.MakeUnlockPreyUI();
			string butterflyName = PreyManagerClass.PreyNameFromPreyID(inID);
			// Prey sprites are named "taskEat" followed by the prey name from PreyManagerClass.
			string textureName = "task" + "Eat" + butterflyName;

			Image image = inst.GetComponent<Image>();
			image.sprite = AssetBundles.AssetBundleManager.LoadSprite("zkassets", textureName);
		}
		else if (inType == GemItemType.gem)
		{
			inst = PrefabInstantiator.Obj.MakeUnlockGemUI();
			if (GemDataClass.GemHasNoColour(inID))
			{
				// A gem without a colour gets its ID from the progress data before its textures
				// are looked up.
				inID = _gemProgressData.AssignGemIDFromPreyEquation(inID);
			}
			string baseTextureName = GemDataClass.GemColourTextureNameFromID(inID);
			if (baseTextureName == string.Empty)
			{
				throw new System.Exception("invalid gemBaseName " + baseTextureName);
			}
			inst.GetComponent<Image>().sprite = AssetBundles.AssetBundleManager.LoadSprite("zkpond", baseTextureName);

			string symbolTextureName = GemDataClass.GemSymbolTextureNameFromID(inID);
			if (symbolTextureName == string.Empty)
			{
				// GetComponentsInChildren lists the root's own Image first, so index 1 is the
				// first Image below it, the symbol layer.
				inst.GetComponentsInChildren<Image>()[1].enabled = false;
			}
			else
			{
				inst.GetComponentsInChildren<Image>()[1].sprite = AssetBundles.AssetBundleManager.LoadSprite("zkpond", symbolTextureName);
			}
		}
		else if (inType == GemItemType.portal)
		{
			// For example, level 3 gives "Symbol3on".
			string textureName = "Symbol" + _levelToShow + "on";

			inst = PrefabInstantiator.Obj.MakeUnlockPortalUI();
			inst.GetComponent<Image>().sprite = AssetBundles.AssetBundleManager.LoadSprite("zkpond", textureName);
		}

		inst.transform.SetParent(inParent);
		inst.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

		return inst;
	}


	private void CheckAllRowsForCompletion()
	{
		int numRows = _gemProgressData.length;
		for (int rowIndex = 0; rowIndex < numRows; rowIndex++)
		{
			CheckRowCompleted(rowIndex);
		}
	}


	private void CheckRowCompleted(int inRow)
	{
		// Once the portal is crafted, every row counts as complete: its button is hidden, a tick
		// is shown and its counts are hidden.
		bool isCompleted = _gemProgressData.PortalCrafted || _gemProgressData.IsRowCompleted(inRow);

		_unlockEquationRowList[inRow].CraftButton.gameObject.SetActive(!isCompleted);
		_unlockEquationRowList[inRow].ImageTick.SetActive(isCompleted);

		// The count labels disappear if row is complete, UNLESS X+0
		if (_unlockEquationRowList[inRow].Data01 != null)
		{
			_unlockEquationRowList[inRow].Count01.enabled = !isCompleted;
		}
		_unlockEquationRowList[inRow].Count02.enabled = !isCompleted;
	}


	private void CraftButtonTriggeredHandler(Button inButton)
	{
		Transform parent = inButton.transform.parent;
		CraftPanelClass craft = parent.GetComponent<CraftPanelClass>();
		// Index was set on the panel by UpdateEquationRows.
		int rowIndex = craft.Index;

		// The raw JSON row for this level is read only to word the alert when crafting is not
		// possible.
		JSONArray gemProgressArray = GameClass.Obj.GemsData[_levelToShow.ToString()].AsArray;
		JSONClass gemProgressRow = gemProgressArray[rowIndex] as JSONClass;

		if (_gemProgressData.CanCraftRow(rowIndex))
		{
			if (rowIndex >= 0)
			{
				// Activating at portal level 8 while a partner fish is present and not mating asks
				// first. Yes crafts the row; No hides the popup without crafting.
				if (inButton.name == "Activate" && _gemProgressData.PortalLevel == 8 && PondClass.Obj.PartnerFish != null && !PondClass.Obj.PartnerFish.MatingTriggered)
				{
					string message = Loc.T("You are about to Activate the final portal. This will remove any koi mate that might be in the pond. Do you wish to continue?", "IDS_LAST_PORTAL_MATE_WARNING");
					AlertManager.ShowAlertYesNo(message, null,	AlertClass.Type.ALERT_WARNING, delegate { this.ProcessCraftButtonPress(rowIndex); }, delegate { this.StartHide(BACKGROUND_FADE_OUT_TIME); });
				}
				else
				{
					ProcessCraftButtonPress(rowIndex);
				}
			}
		}
		else
		{
			string title;
			if (gemProgressRow["result"]["type"].Value == "gem")
			{
				title = Loc.T("Cannot craft gem", "IDS_UNLOCK_LEVEL_CANNOT_CRAFT_TITLE");
			}
			else
			{
				title = Loc.T("Cannot activate symbol", "IDS_UNLOCK_LEVEL_CANNOT_ACTIVATE_TITLE");
			}

			string message;
			// For example, a row with a gem first input and a prey second input asks the player to
			// catch more prey.
			if ((gemProgressRow.ContainsKey("first") && gemProgressRow["first"]["type"].Value == "prey") ||
				(gemProgressRow.ContainsKey("second") && gemProgressRow["second"]["type"].Value == "prey"))
			{
				message = Loc.T("You need to catch more prey", "IDS_UNLOCK_LEVEL_PREYS");
			}
			else
			{
				message = Loc.T("You need to craft more gems", "IDS_UNLOCK_LEVEL_GEMS");
			}

			AlertManager.ShowAlertOk(message, title, AlertClass.Type.ALERT_STOP, null);
		}
	}


	private void ProcessCraftButtonPress(int rowIndex) {
		// Do the Craft
		GameClass.Obj.GameData.CurrentSession.AddAction("CRAFT|" + rowIndex);
		_gemProgressData.CraftGem(rowIndex);
		if (_gemProgressData.PortalCrafted)
		{
			// Checking the snapshot limits the activation sound, treasure notice, partner removal
			// and hide to the first time the portal is crafted.
			if (!_portalCrafted)
			{
				AudioClass.Play("Zen_SFX_Activate");
				TreasureManagerClass.Obj.GemPortalCraftedHandler();
				_portalCrafted = true;

				// The partner fish is removed under the same conditions that raised the warning.
				if (_gemProgressData.PortalLevel == 8 && PondClass.Obj.PartnerFish != null && !PondClass.Obj.PartnerFish.MatingTriggered) {
					PondClass.Obj.RemovePartnerFish();
				}

				StartHide(BACKGROUND_FADE_OUT_TIME);
			}
		}
		else
		{
			int gemID = _gemProgressData.ResultDataForRow(rowIndex).id;

			int collorIndex = GemDataClass.GemColourIndexFromID(gemID);
			// Sound index is the colour index minus one, floored at zero: colour 3 plays
			// CraftingSounds[2], and colours 0 and 1 both play CraftingSounds[0].
			int sound_index = (collorIndex > 0) ? collorIndex - 1 : 0;
			AudioClass.Play(GameClass.CraftingSounds[sound_index]);
		}


		// The animation and the completion check also run after a portal craft, while the hide has
		// already begun.
		AnimateCraftGemPart1(rowIndex);
		CheckAllRowsForCompletion();
	}


	private void AnimateCraftGemPart1(int inRowIndex)
	{
		// Update the UI eg "x/5". Want it to show pre-transition value
		UpdateRowLabels(inRowIndex);

		int rowIndex;
		int timelineIndex;
		// Gives which input slot the new gem fills (0 means the first input) and the row that
		// consumes it; a negative value means no consumer, so nothing is animated.
		_gemProgressData.FindCraftedGemTargetPoint(inRowIndex, out rowIndex, out timelineIndex);
		if ((rowIndex >= 0) && (timelineIndex >= 0))
		{
			// The copy aims at Slot01 only when the gem is the first input of a two-input row;
			// otherwise it aims at Slot02, matching the layout in UpdateEquationRows.
			bool isFirst = (rowIndex == 0) ? (_gemProgressData.RowHasSecond(timelineIndex)) : false;
		
			RectTransform timelineFirstRect = _unlockEquationRowList[timelineIndex].Slot01.GetComponent<RectTransform>();
			RectTransform timelineSecondRect = _unlockEquationRowList[timelineIndex].Slot02.GetComponent<RectTransform>();
			float timelineX = (isFirst) ? timelineFirstRect.position.x : timelineSecondRect.position.x;
			float timelineY = (isFirst) ? timelineFirstRect.position.y : timelineSecondRect.position.y;
		
			// Copy the gem to an absolute position and animate it
			RectTransform gem = Instantiate(_unlockEquationRowList[inRowIndex].Data03).GetComponent<RectTransform>();
		
			// Make transluscent
			Color c = Color.white;
			c.a = 0.8f;

			// Instantiate() puts it as last child under "Popup_LevelUnlock", so get the correct parent first
			gem.transform.SetParent(_unlockEquationRowList[inRowIndex].Slot03.transform);
			gem.position = _unlockEquationRowList[inRowIndex].Data03.GetComponent<RectTransform>().position;

			Image mainImage = gem.GetComponent<Image>();
			mainImage.color = c;

			if (gem.GetComponentsInChildren<Image>().Length > 1)
			{
				Image symbolImage = gem.GetComponentsInChildren<Image>()[1];
				symbolImage.color = c;
			}

			// Inform layout to ignore it, then set as popup child again (so it's CENTER is this.center)
			LayoutElement le = gem.gameObject.AddComponent<LayoutElement>() as LayoutElement;
			le.ignoreLayout = true;
			// Reparenting after the position is set keeps the copy where it was; ignoreLayout
			// stops the popup's layout from moving it.
			gem.transform.SetParent(transform);

			if (rowIndex == 0)
			{
				_gemProgressData.ItemCollectedForRow(timelineIndex, true);
			}
			else
			{
				_gemProgressData.ItemCollectedForRow(timelineIndex, false);
			}
		
			StartCoroutine(AnimateCraftedGem(gem, timelineX, timelineY, inRowIndex, timelineIndex));
			// Tracked so StartHide can destroy the copy if the popup closes mid-flight.
			_gemCloneList.Add(gem);
		}
	}


	private IEnumerator AnimateCraftedGem(RectTransform inGem, float inPosX, float inPosY, int inRowIndex, int inTargetRowIndex)
	{
		Vector3 finalPos = inGem.position;
		finalPos.x = inPosX;
		finalPos.y = inPosY;
		
		Vector3 currentPos = inGem.position;

		float duration = 0.5f;			// In Seconds
		float elapsedTime = 0.0f;		// In Seconds
		
		while (elapsedTime < duration)
		{
			yield return new WaitForSeconds(Time.deltaTime);
			// Each step is capped at Time.maximumDeltaTime, so one long frame cannot jump the
			// animation to its end.
			elapsedTime += Mathf.Min(Time.maximumDeltaTime, Time.deltaTime);
		
			// As CanvasSpace = ScreenSpace - Camera, DONT USE Vector3.Lerp()
			// as it tries to shrink the gem too (due to the camera on it)
			currentPos.x = Common.Transition(elapsedTime, inGem.position.x, inPosX, duration, Common.Transitions.EASE_IN);
			currentPos.y = Common.Transition(elapsedTime, inGem.position.y, inPosY, duration, Common.Transitions.LINEAR);		
			inGem.position = currentPos;
		}
		
		// Pulse the target gem
		PulseImage(inGem.GetComponent<Image>());

		// The consuming row's counts change only when the gem lands.
		UpdateRowLabels(inTargetRowIndex);

		// Wait until the pulse has finished
		yield return new WaitForSeconds(PULSE_TIME);

		// Destroy the copy
		_gemCloneList.Remove(inGem);
		Destroy(inGem.gameObject);
	}


	private void UpdateRowLabels(int inRow)
	{
		Text label;

		// In two-input rows the first input's count goes to Count01; in single-input rows it goes
		// to Count02, mirroring UpdateEquationRows.
		int first_collected = _gemProgressData.ItemCollectedForRow(inRow, true);
		int first_neededCount = _gemProgressData.ItemCountForRow(inRow, true);
		if (_gemProgressData.RowHasSecond(inRow))
		{
			int second_collected = _gemProgressData.ItemCollectedForRow(inRow, false);
			int second_nededCount = _gemProgressData.ItemCountForRow(inRow, false);
			label = _unlockEquationRowList[inRow].Count02;
			label.color = GetRowLabelColour(second_collected < second_nededCount);
			label.text = second_collected + "/" + second_nededCount;
			
			label = _unlockEquationRowList[inRow].Count01;
		}
		else
		{
			label = _unlockEquationRowList[inRow].Count02;
		}
		label.color = GetRowLabelColour(first_collected < first_neededCount);
		label.text = first_collected + "/" + first_neededCount;

		// Pulsing is reset with the labels because a craft can change whether the row can be
		// crafted.
		_unlockEquationRowList[inRow].CraftButton.SetPulsing(_gemProgressData.CanCraftRow(inRow) && !_portalCrafted);
	}


	private Color GetRowLabelColour(bool inLessThan)
	{
		Color col;
		// True, meaning the input is still short, selects the first colour.
		if (inLessThan)
		{
			ColorUtility.TryParseHtmlString("#973434", out col);
		}
		else
		{
			ColorUtility.TryParseHtmlString("#013467", out col);
		}

		return col;
	}


	private void PulseImage(Image inImage)
	{
		EasyMonoBehaviour myObj = inImage.GetComponent<EasyMonoBehaviour>();
		if (myObj == null)
		{
			myObj = inImage.gameObject.AddComponent<EasyMonoBehaviour>();
		}
		// Scales the image up to 1.25, then tweens it back to 1.0 over PULSE_TIME with an
		// ease-out-back curve.
		myObj.scaleX = 1.25f;
		myObj.scaleY = 1.25f;
		
		Tween tween = new Tween(myObj, PULSE_TIME, Common.Transitions.EASE_OUT_BACK, true);
		tween.scaleTo(1.0f);
		tween.Activate();
	}


	private void ShowBannerAd()
	{
		Common.OutputAppendText("ShowBannerAd() !FlagPayingPlayer -> delayCall(ShowBannerAd)", 4096u);
		AdsManager.Obj.BannerShow();
	}


	private void HideBannerAd()
	{
		// Hides only a banner that is loaded.
		if (AdsManager.Obj.IsBannerAvailable())
		{
			AdsManager.Obj.BannerHide();
		}
	}


	private void AdLoadedHandler(object sender, System.EventArgs Args)
	{
		ShowBannerAd();
	}


	// Show Jump2/Play/More Games interstitial before showing eg screenTask
	private void TryShowInterstitial()
	{
		// Requires a non-paying player who owns more than one fish or whose current fish Fid is
		// not 1, an item data entry holding the dragon-point threshold, and at least that many
		// dragon points.
		bool canShow =	(GameClass.Obj.FlagPayingPlayer == false) &&
						(GameClass.Obj.GameData.FishList.Count > 1 || GameClass.Obj.GameData.CurrentPondFish.Fid != 1) &&
						GameClass.Obj.ItemData.ContainsKey("DragonPointsNeededToSeeInterstitials") &&
						!(GameClass.Obj.GameData.DragonPoints < GameClass.Obj.ItemData["DragonPointsNeededToSeeInterstitials"].AsInt);

		if (canShow && GameClass.Obj.TimeToShowInterstitial())
		{
			// So doesn't stop on non-fish screens too
			if (AdsManager.Obj.ShowOrRequestInterstitial())
			{
				// The interval index advances only when ShowOrRequestInterstitial returns true.
				GameClass.Obj.TryIncrementInterstitialIntervalIndex();
			}
		}
	}
}
