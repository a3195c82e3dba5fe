/*
 * Shows the thank-you popup after a rewarded video. When the reward callback fires while the popup
 * is inactive, it finds the first incentivised-ads entry in the pearls item data and adds that
 * entry's quantity to premium currency. It then logs a claim action to the current session and
 * shows the popup with the amount earned. Show builds its title and subtitle from _pearlsEarned
 * and the current balance, so both are updated before Show runs. The Yes and No buttons record
 * whether the player wants another video, then hide the popup.
 */
using SimpleJSON;
using System;
using UnityEngine;
using UnityEngine.UI;

using lib.locale;
using lib.utils;
using System.Collections;

public class PopupVideoAdWatchedClass : PopupBaseClass
{
	#region Internal vars

	[SerializeField] private Text _watchAnotherLabel;
	[SerializeField] private Text _yesText;
	[SerializeField] private Text _noText;
	[SerializeField] private RipplingButtonClass _yesButton;
	[SerializeField] private RipplingButtonClass _noButton;

	[SerializeField] private Animator _glowAnimator;

	/// <summary>
	/// Set by HandleRewardVideoRewarded just before Show; Show reads it for the title and for the
	/// singular or plural word, e.g. 1 gives "pearl" and 3 gives "pearls".
	/// </summary>
	private int _pearlsEarned;

	#endregion

	#region Initialisation

	protected override void Initialise()
	{
		base.Initialise();

		// Both buttons share one handler, which tells them apart by comparing references.
		_yesButton.RippleEndEvent = () => ButtonTriggeredHandler(_yesButton);
		_noButton.RippleEndEvent  = () => ButtonTriggeredHandler(_noButton);

		_watchAnotherLabel.text = Loc.T("Would you like to watch\nanother video later?", "IDS_POPUP_VIDEO_WATCHED_WATCH_ANOTHER");
		_yesText.text           = Loc.T("Yes", "IDS_YES");
		_noText.text            = Loc.T("No", "IDS_NO");
	}

	protected override IEnumerator Fade(float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete)
	{
		return base.Fade(inTargetAlpha, inDelay + 0.0002f, inTransitionDuration, inTransition, inOnComplete);
	}

	#endregion

	#region Display control

	public override void Show(float inFadeTime = 0.401f)
	{
		string word = _pearlsEarned == 1 ? Loc.T("pearl", "IDS_PEARL_ONE") : Loc.T("pearls", "IDS_PEARLS_MANY");
		_title.text = Loc.T("Thank you for watching a video.\nYou have earned " + _pearlsEarned + " " + word + ".", "IDS_POPUP_VIDEO_WATCHED_TITLE", _pearlsEarned.ToString(), word);
		int premiumCurrency = GameClass.Obj.GameData.PremiumCurrency;
		_subtitle.text = Loc.T("Current pearls: " + premiumCurrency, "IDS_POPUP_VIDEO_WATCHED_SUBTITLE", premiumCurrency.ToString());

		base.Show(inFadeTime);

		_glowAnimator.SetInteger("animClip", 1);
	}

	#endregion

	#region Panel events

	public void ButtonTriggeredHandler(Button inButton)
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		if (inButton == _yesButton) {
			gameData.WantToWatchAnotherVideoAd = true;
			// Yes also switches the pond's reward-video info panel flag back on if it was off; No
			// leaves that flag unchanged.
			if (!PondClass.AllowRewardVideoInfoPanel) 
			{
				PondClass.AllowRewardVideoInfoPanel = true;
			}
		}
		else if (inButton == _noButton) {
			gameData.WantToWatchAnotherVideoAd = false;
		}

		StartHide(BACKGROUND_FADE_OUT_TIME);
	}

	public void HandleRewardVideoRewarded(object sender, EventArgs Args)
	{
		// Does nothing while the popup is already active, so a reward arriving then adds no pearls
		// and logs no action; nothing happens either when no matching entry exists.
		if (!gameObject.activeSelf)
		{
			JSONNode item              = GetIncentivisedAdsDataFromPearlsList();
			if(item != null)
			{
				GameDataClass gameData 	  = GameClass.Obj.GameData;
				gameData.PremiumCurrency += item["quantity"].AsInt;

				string SVR_txt = string.Empty;

				int[] insertionList =
				{
					0,25,
					73,96,
					12,30,
					8,24,
					31,64,
					20,65,
					40,85,
					3,26,
					52,75,
					18,34,
					71,94,
					20,55
				};

				int svr_start = gameData.CurrentSession.SVR_start;
				// Shifts each pair of bounds by the session's SVR_start, wrapped with % 100, then
				// swaps so the first is the lower; e.g. 73,96 with SVR_start 40 becomes 13,36, and
				// 0,25 with 80 becomes 80,5, swapped to 5,80.
				for(int i = 0; i < insertionList.Length - 1; i += 2)
				{
					insertionList[i] 	= (insertionList[i]   + svr_start) % 100;
					insertionList[i+1]  = (insertionList[i+1] + svr_start) % 100;

					if(insertionList[i] > insertionList[i+1])
					{
						int swap = insertionList[i];
						insertionList[i] = insertionList[i+1];
						insertionList[i+1] = swap;
					}
				}

				// Each pair feeds one Random.Range(int,int) call, with the two i++ evaluated left
				// to right so the lower bound comes first; the upper bound is exclusive, and
				// ToString("00") pads single digits, e.g. 7 becomes "07".
				for(int i = 0; i < insertionList.Length;)
				{
					SVR_txt += UnityEngine.Random.Range(insertionList[i++], insertionList[i++]).ToString("00");
				}

				// The action string joins the entry's incentiveId and the generated digits with
				// "|" separators.
				gameData.CurrentSession.AddAction("CLAIM_INCENTIVISED_REWARD|" + item["incentiveId"].Value + "|" + SVR_txt);

				_pearlsEarned = item["quantity"].AsInt;
				Show(DEFAULT_FADE_IN_TIME);
			}
		}
	}

	/// <summary>
	/// Scans the groups in order and returns the first entry that passes
	/// IsValidIncentivisedAdsData, or null when the pearls data is null or holds no such entry.
	/// </summary>
	private static JSONNode GetIncentivisedAdsDataFromPearlsList()
	{
		JSONNode pearls = GameClass.Obj.GetItemDataPearls();
		if (pearls != null)
		{
			for (int i = 0; i < pearls.Count; i++)
			{
				JSONArray group = pearls[i].AsArray;
				for (int j = 0; j < group.Count; j++)
				{
					JSONNode incentivisedAdsData = group[j];
					if (IsValidIncentivisedAdsData(incentivisedAdsData)){
						return incentivisedAdsData;
					}
				}
			}
		}
		return null;
	}

	#endregion

	#region Helpers

	private static bool IsValidIncentivisedAdsData(JSONNode inData)
	{
		if (inData.ContainsKey("type") && inData["type"].Value == "incentivisedAds" &&        // Correct type of reward
			inData.ContainsKey("incentiveId"))                    								// It has an incentive id
		{
			return true;
		}
		return false;
	}

	#endregion
}
