/*
 * Header element that shows either the game name or a hint for one prey: its icon and a
 * "collected/needed" count. ChoosePreyHint scans the gem rows of the fish's portal level for
 * unfinished prey goals and hands the chosen one to UpdatePreyHint. UpdatePreyHint reads the
 * needed count from GemsData and calls ShowPreyHint. When a goal reaches its count or its row is
 * done, ShowPreyHint schedules another ChoosePreyHint one second later through a coroutine whose
 * handle is kept so it can be stopped. When no prey goal remains and the portal is not crafted,
 * the pond is told that gems need crafting.
 */
using System.Collections;
using AssetBundles;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

// * When creating a instance of the prefab, make sure to add it to a container, because it adjusts its scale. See GameOver.InitialisePortalReward for an example.
public class HeaderPreyHintClass : MonoBehaviour
{
    [SerializeField] private Image _preyIcon;
    [SerializeField] private Text _preyLabel;
    [SerializeField] private Text _gameNameLabel;

    public const float CHANGE_PREY_HINT_TIME_SECONDS = 1f;
    
    private bool _preyHintVisible;
    public bool PreyHintVisible { get { return _preyHintVisible; } }
    /// <summary>
    /// -1 means no prey is hinted. ShowGameName resets to it, so the next ChoosePreyHint has no
    /// preferred prey.
    /// </summary>
    private int _lastHintedPreyId = -1;
    /// <summary>
    /// Null when no delayed reselection is pending.
    /// </summary>
    private IEnumerator _changePreyHintTimer;

    public void Initialise()
    {
		ShowGameName();
		if(_preyIcon != null)
			_preyIcon.enabled = true;		
    }

    public void ShowGameName()
    {
        _preyHintVisible = false;
        _lastHintedPreyId = -1;
        if (_preyIcon != null) { _preyIcon.gameObject.SetActive(false); }
        if (_preyLabel != null) { _preyLabel.gameObject.SetActive(false); }
        if (_gameNameLabel != null) { _gameNameLabel.gameObject.SetActive(true); }
    }

    /// <summary>
    /// The label text is always set even if the icon is hidden. The sprite and text are assigned
    /// only when they change.
    /// </summary>
    public void ShowPreyHint(int inPreyId, int inAccumulated, int inNeeded, bool inPreyCompleted)
    {
        _preyHintVisible = true;
        _lastHintedPreyId = inPreyId;

        if (_preyIcon != null) { _preyIcon.gameObject.SetActive(true); }
        if (_preyLabel != null) { _preyLabel.gameObject.SetActive(true); }
        if (_gameNameLabel != null) { _gameNameLabel.gameObject.SetActive(false); }

		string preyName = "header-prey-" + PreyManagerClass.PreyNameFromPreyID(inPreyId);

        // If the bundle has no sprite for this prey, the icon and count are hidden while the game
        // name also stays hidden.
        Sprite tPreySprite = AssetBundleManager.LoadSprite("zkassets", preyName);        
        if (tPreySprite == null)
        {
            if (_preyIcon != null) { _preyIcon.gameObject.SetActive(false); }
            if (_preyLabel != null) { _preyLabel.gameObject.SetActive(false); }
        }
        else if (_preyIcon.sprite != tPreySprite)
        {
            _preyIcon.sprite = tPreySprite;
        }

        string preyHintString = inAccumulated.ToString() + "/" + inNeeded.ToString();
        if (_preyLabel.text != preyHintString) { _preyLabel.text = preyHintString; }

        // if above threshold, change to new prey after a delay
        if (inAccumulated >= inNeeded || inPreyCompleted)
        {
            // A goal that is met or finished is swapped for another after the delay. Otherwise any
            // pending swap is cancelled, so the current hint stays.
            DelayedChoosePreyHint(CHANGE_PREY_HINT_TIME_SECONDS);
        }
        else
        {
            if (_changePreyHintTimer != null)
            {
                StopPreyHintTimer();
            }
        }
    }

    // inVisible can be used to hide potential distractions, such as during results on gameover
    public void UpdatePreyHint(int inPreyId, int inAccumulated, int inRowIndex, bool inFirst, bool inVisible = true)
    {
        // Once the portal is crafted there are no prey goals left, so the game name is shown.
        GemProgressDataClass gems = PondClass.Obj.Fish.Genetics.Gems;

        if (gems.PortalCrafted)
        {
            ShowGameName();
            return;
        }

        if (inVisible)
        {
            JSONArray gemsData = GameClass.Obj.GemsData[gems.PortalLevel.ToString()] as JSONArray;
            JSONClass gemsEntry = gemsData[inRowIndex].AsObject;

            // The needed count comes from GemsData[portal level][row], under "first" or "second".
            int alternateNeeded = gemsEntry[inFirst ? "first" : "second"]["count"].AsInt;

            // A row counts as completed when CountPreysRemaining returns 0 or less.
            int collectedCount = gems.CountPreysRemaining(inPreyId);
            bool rowCompleted = collectedCount <= 0;

            // A count outside 0–needed is not shown and triggers a reselection instead. For
            // example, with 10 needed, 12 reselects, while 10 is shown and then reselects because
            // it has been met.
            if (inAccumulated >= 0 && inAccumulated <= alternateNeeded)
            {
                ShowPreyHint(inPreyId, inAccumulated, alternateNeeded, rowCompleted);
            }
            else
            {
                DelayedChoosePreyHint(CHANGE_PREY_HINT_TIME_SECONDS);
            }
        }
        else
        {
            ShowGameName();
        }
    }

    public void DelayedChoosePreyHint(float inDelaySeconds = 1f)
    {
        // Coroutines cannot start on an inactive object, so nothing is scheduled while the header
        // is hidden.
        if (isActiveAndEnabled)
        {
            // The enumerator is stored so StopPreyHintTimer can cancel this exact coroutine.
            StartCoroutine(_changePreyHintTimer = InternalDelayedChoosePreyHint(inDelaySeconds));
        }
    }

    public void StopPreyHintTimer()
    {
        if (_changePreyHintTimer != null)
        {
            StopCoroutine(_changePreyHintTimer);
            _changePreyHintTimer = null;
        }
    }

    private IEnumerator InternalDelayedChoosePreyHint(float inDelaySeconds)
    {
        yield return new WaitForSeconds(inDelaySeconds);
        ChoosePreyHint();
        _changePreyHintTimer = null;
    }

    /*
     * Choose prey to hint each frame. The algorithm of preference goes:
     *   - Prefer the prey that has changed since the last one we hinted.
     *   - Use the prey that has the lowest number remaining.
     */
    public void ChoosePreyHint()
    {
        // Any pending delayed choice is cancelled, so it does not fire again after this choice.
        StopPreyHintTimer();

        GeneticsClass genetics = PondClass.Obj.Fish.Genetics;
        GemProgressDataClass gems = genetics.Gems;
        JSONArray gemsData = GameClass.Obj.GemsData[gems.PortalLevel.ToString()].AsArray;

        PreyHintResultClass result = null;

        // Completed rows are skipped. A goal qualifies when it exists, its type is "prey" and it
        // is still below its count. The first qualifying goal is kept, unless one for the last
        // hinted prey turns up, which replaces it and ends the search. For example, with
        // unfinished prey 3 in row 0 and prey 7 in row 1, and 7 hinted last, the result is 7.
        for (int i = 0; i < gems.length; ++i)
        {
            if (gems.IsRowCompleted(i))
            {
                continue;
            }

            // first
            if (gemsData[i].AsObject.ContainsKey("first") &&
                gemsData[i]["first"]["type"].Value == "prey" &&
                gems.ItemCollectedForRow(i, true) < gemsData[i]["first"]["count"].AsInt)
            {
                int id = gems.ItemIDForRow(i, true);
                if (result == null || _lastHintedPreyId == id)
                {
                    result = new PreyHintResultClass(id, gems.ItemCollectedForRow(i, true), i, true);
                    if (_lastHintedPreyId == id)
                    {
                        break;
                    }
                }
            }
            // second
            if (gemsData[i].AsObject.ContainsKey("second") &&
                gemsData[i]["second"]["type"].Value == "prey" &&
                gems.ItemCollectedForRow(i, false) < gemsData[i]["second"]["count"].AsInt)
            {
                int id = gems.ItemIDForRow(i, false);

                if (result == null || _lastHintedPreyId == id)
                {
                    result = new PreyHintResultClass(id, gems.ItemCollectedForRow(i, false), i, false);
                    if (_lastHintedPreyId == id)
                    {
                        break;
                    }
                }
            }
        }
        
        bool gemsShortage = false;

        // @HAX: We have a problem here, that when the prey display doesn't change, we don't get the gem dialog.
        // This should remove that and also show the gems dialog whenever we click it.
        if (result == null)
        { // This should happen just once, not every time, because we use the _lastHintedPreyId != null check.
            // No unfinished prey goals are left, so the header falls back to the game name.
            ShowGameName();
            if (!(gems.PortalCrafted))
            {
				PondClass.Obj.GemsNeedToBeCrafted(gems);
                gemsShortage = true;
            }
        }
        else
        {
			// UpdatePreyHint reads the needed count again from GemsData and shows or reschedules.
			UpdatePreyHint(result.preyId, result.accumulated, result.rowIndex, result.first, true);
		}
		// The crafting button flag is rewritten on every call: it is true only when no prey goal
		// remains and the portal is not crafted.
		PondClass.Obj.GemCraftingButtonController.GemsNeedToBeCrafted = gemsShortage;
    }

	/// <summary>
	/// The chosen goal: prey id, collected count, gem row and whether it is the row's first or
	/// second goal.
	/// </summary>
	private class PreyHintResultClass {
		public int preyId;
		public int accumulated;
		public int rowIndex;
		public bool first;
		
		public PreyHintResultClass(int inPreyId, int inAccumulated, int inRowIndex, bool inFirst) {
			preyId = inPreyId;
			accumulated = inAccumulated;
			rowIndex = inRowIndex;
			first = inFirst;
		}
	}
}
