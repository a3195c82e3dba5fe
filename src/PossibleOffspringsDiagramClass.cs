/*
 * Draws a breeding diagram: the two parent koi, every distinct combination of their base colour,
 * spot colour and skin pattern, and a tick on each offspring already in the player's collection.
 * SetParentData must be called before SetActive(true), because the combinations are built from the
 * parents. SetActive(true) shows one slot per combination and starts a coroutine that reveals the
 * parents and then the offspring one at a time, 0.1 s apart. SetActive(false) stops that coroutine
 * and hides every slot. Child fish components are gathered on the first SetActive call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using lib.locale;
using lib.utils;

public class PossibleOffspringsDiagramClass : MonoBehaviour
{
	private const float PARENT_FISH_POSITION_Y = 35f;

	[SerializeField] protected RectTransform _parentsPanel;
	/// <summary>
	/// Holds exactly two entries after SetParentData; both the combination builder and the reveal
	/// coroutine read it.
	/// </summary>
	protected List<GeneticsClass> _parentData;
	[SerializeField] protected Text _parentsLabel;
	protected List<FishAnimationClass> _parentFishList;

	[SerializeField] protected Text _possibleOffspringsLabel;
	protected List<FishAnimationClass> _possibleOffsprings;
	protected List<Image> _tickImageUiList;

	[SerializeField] protected Text _legendTickLabel;

	/// <summary>
	/// Rebuilt on every SetActive(true); entry i is drawn in offspring slot i with tick image i.
	/// </summary>
	protected List<GeneticsClass> _permutations;
	protected float _timeToNextCreation;

	protected bool _hasInit;

	#region Display control

	public void SetActive(bool inActive)
	{
		if (!_hasInit)
		{
			Initialise();
		}

		if (inActive)
		{
			_permutations = CreateOffspringPermutations();

			for (int i = _permutations.Count - 1; i >= 0; --i)
			{
				_possibleOffsprings[i].transform.parent.gameObject.SetActive(true);
				_tickImageUiList[i].gameObject.SetActive(false);
			}

			HideFish();
			StartCoroutine(UpdateAndShowFish());
		}
		else
		{
			// Stops the staggered reveal, so no fish is switched back on after the slots are
			// hidden.
			StopAllCoroutines();
			for (int i = _possibleOffsprings.Count - 1; i >= 0; --i) {
				_possibleOffsprings[i].transform.parent.gameObject.SetActive(false);
			}
			HideFish();
		}
	}

	private void HideFish()
	{
		// Hides only the fish objects and leaves their slot parents as they are, so after
		// SetActive(true) the slots are visible but empty until the coroutine fills them.
		for (int i = _parentFishList.Count - 1; i >= 0; --i) {
			_parentFishList[i].gameObject.SetActive(false);
		}
		for (int i = _possibleOffsprings.Count - 1; i >= 0; --i) {
			_possibleOffsprings[i].gameObject.SetActive(false);
		}
	}

	#endregion

	#region Initialisation

	protected void Initialise()
	{
        _parentsLabel.text            = Loc.T("Parents", "IDS_POSSIBLE_OFFSPRING_PARENTS");
        _possibleOffspringsLabel.text = Loc.T("Possible Offspring", "IDS_POSSIBLE_OFFSPRING");
        _legendTickLabel.text         = Loc.T("means Koi is in your collection", "IDS_POSSIBLE_OFFSPRING_KOI_IN_COLLECTION");

		_parentFishList     = new List<FishAnimationClass>();
		_possibleOffsprings = new List<FishAnimationClass>();
		_tickImageUiList = new List<Image>();
		// Passing true includes inactive children, and hierarchy order decides the roles: the
		// first two fish found become the parents and every later one an offspring slot.
		FishAnimationClass[] koiList = GetComponentsInChildren<FishAnimationClass>(true);
		for (int i = 0, n = koiList.Length; i < n; i++)
		{
			if (i < 2)
			{
				_parentFishList.Add(koiList[i]);
			}
			else
			{
				_possibleOffsprings.Add(koiList[i]);
				// The tick is the first Image found under the offspring's parent slot, inactive
				// ones included.
				_tickImageUiList.Add(koiList[i].transform.parent.GetComponentInChildren<Image>(true));
			}
		}

		_hasInit = true;
	}

	public void SetParentData(string inParent1Data, string inParent2Data)
	{
		_parentData = new List<GeneticsClass>();
		_parentData.Add(GeneticsClass.MakeFromString(inParent1Data));
		_parentData.Add(GeneticsClass.MakeFromString(inParent2Data));
		_parentData[0].SVR_xp = "0";
		_parentData[1].SVR_xp = "0";
	}

	#endregion

	#region Offspring calculations

	private List<GeneticsClass> CreateOffspringPermutations()
	{
		List<GeneticsClass> permutations = new List<GeneticsClass>();
		for (int baseIndex = 0; baseIndex < _parentData.Count; baseIndex++ )
		{
			// Each trait loop takes parent 0's value, and parent 1's only if it differs, giving 1
			// or 2 choices per trait; e.g. parents with different base colours and patterns but
			// the same spot colour give 2 × 1 × 2 = 4 combinations, and two parents give at most
			// 8.
			if (baseIndex > 0 && _parentData[baseIndex].ColourBaseIndex == _parentData[baseIndex-1].ColourBaseIndex)
			{
				continue;
			}
			for (int spotsIndex = 0; spotsIndex < _parentData.Count; spotsIndex++)
			{
				if (spotsIndex > 0 && _parentData[spotsIndex].ColourSpotIndex == _parentData[spotsIndex-1].ColourSpotIndex)
				{
					continue;
				}
				for (int patternIndex = 0; patternIndex < _parentData.Count; patternIndex++)
				{
					if (patternIndex > 0 && _parentData[patternIndex].SkinPatternIndex == _parentData[patternIndex-1].SkinPatternIndex)
					{
						continue;
					}

					GeneticsClass permutation = new GeneticsClass();
					// The pattern comes from patternIndex, the base colour from baseIndex and the
					// spots from spotsIndex; the base loop is outermost, so the list is grouped by
					// base colour first.
					permutation.InitialiseFromSkin(_parentData[patternIndex].SkinPatternIndex, _parentData[baseIndex].ColourBaseIndex, _parentData[spotsIndex].ColourSpotIndex, 0);
					permutations.Add(permutation);
				}
			}
		}

		return permutations;
	}

	#endregion

	#region Creation and display of fish

	private IEnumerator UpdateAndShowFish()
	{
		// Parents.
		int parentCount = _parentData.Count;
		for (int i = 0; i < parentCount; i++)
		{
			FishAnimationClass parentFish = null;
			// A missing or null slot is skipped, but the 0.1 s wait below still runs, so the
			// reveal keeps its timing.
			if (_parentFishList.Count > i && _parentFishList[i] != null)
			{
				parentFish = _parentFishList[i];
				GeneticsClass geneticsData = _parentData[i];
				parentFish.Initialise(geneticsData.SkinPatternIndex, geneticsData.ColourBaseIndex, geneticsData.ColourSpotIndex, false, false, true, 0f);
				parentFish.gameObject.SetActive(true);
				FadeInFish(parentFish);
				parentFish.ForceFinUpdate();
			}

			yield return new WaitForSeconds(0.1f);
		}

		// Offspring.
		GameDataClass gameData = GameClass.Obj.GameData;
		int offspringCount = _permutations.Count;
		for (int i = 0; i < offspringCount; i++ )
		{
			GeneticsClass permutation = _permutations[i];
			Image tickImage = null;
			FishAnimationClass offspring = null;
			if (_tickImageUiList.Count > i && _tickImageUiList[i] != null)
			{
				tickImage = _tickImageUiList[i].GetComponentInChildren<Image>(true);
				offspring = _possibleOffsprings[i];
				offspring.Initialise(permutation.SkinPatternIndex, permutation.ColourBaseIndex, permutation.ColourSpotIndex, false, false, true, 0f);
				offspring.gameObject.SetActive(true);
				FadeInFish(offspring);
				offspring.ForceFinUpdate();
				// The tick shows only when game data reports this exact combination as being in
				// the collection.
				tickImage.gameObject.SetActive(gameData.HaveFishInCollection(permutation));
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	protected void FadeInFish(FishAnimationClass inFish)
	{
		float time = 0.2f;
		Tween tween = new Tween(inFish, time, Common.Transitions.LINEAR, true);
		// Alpha is set to zero before the tween starts, so each fish fades linearly from fully
		// transparent to opaque over 0.2 s.
		inFish.alpha = 0f;
		tween.fadeTo(1f);
		tween.Activate();
	}

	#endregion
}
