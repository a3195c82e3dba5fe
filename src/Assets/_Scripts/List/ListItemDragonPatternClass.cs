/*
 * Fills one row of a dragon pattern list. Each row shows the pattern name, its rarity, a
 * completion count taken from the set bits of the pattern mask, completion markers and reward
 * icons. When the row's button is pressed and any colour of the pattern is owned, the row data is
 * stored as the game context and the colours screen is pushed.
 */
using System;
using System.Runtime.CompilerServices;
using lib.locale;
using lib.utils;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListItemDragonPatternClass : ListItemDragonBaseClass
{
	[SerializeField]
	protected Text _completionLabel;

	[SerializeField]
	protected Text _rarityLabel;

	[SerializeField]
	protected Text _fishNameLabel;

	[SerializeField]
	protected Image _completionTick;

	[SerializeField]
	protected Image _gotoFishImage;

	[SerializeField]
	protected Image _redDot;

	public override void Initialise()
	{
		base.Initialise();
		((UnityEvent)ButtonEvent).AddListener(new UnityAction(ButtonTriggeredHandler));
	}

	public override void RunTimeReset()
	{
		// Returns without changes when `Data` is null or of another type.
		if (!(((object)Data) is ListItemDataPatternClass listItemDataPatternClass))
		{
			return;
		}
		int index = listItemDataPatternClass.Index;
		uint patternMask = listItemDataPatternClass.PatternMask;
		bool rare = listItemDataPatternClass.Rare;
		_fishNameLabel.text = FishNamesClass.PatternName(index);
		_rarityLabel.text = (rare ? Loc.T("rare", "IDS_RARE") : Loc.T("common", "IDS_COMMON"));
		// The dragon is drawn only when some bit is set. Rare patterns use colour indices 3 and 7,
		// and common patterns use 0 and 3.
		if (patternMask > 0)
		{
			CreateDragonFromColourAndPatternIndex(index, rare ? 3 : 0, rare ? 7 : 3);
		}
		// Rare and common use masks that are bitwise complements of each other. Only the mask bits
		// for this rarity are counted toward completion.
		int num = Common.NumberOfSetBits(listItemDataPatternClass.PatternMask & (uint)(listItemDataPatternClass.Rare ? (-252645136) : 252645135));
		// The total a common pattern can reach is four per base colour. For rare patterns it is
		// the spot colour count minus four, per base colour.
		int num2 = ((!listItemDataPatternClass.Rare) ? (GeneticsClass.BASE_COLOURS.Length * 4) : (GeneticsClass.BASE_COLOURS.Length * (GeneticsClass.SPOT_COLOURS.Length - 4)));
		_completionLabel.text = $"{num}/{num2}";
		((Component)_gotoFishImage).gameObject.SetActive(value: num < num2);
		((Component)_completionTick).gameObject.SetActive(num == num2);
		UpdateRewardIcons(listItemDataPatternClass.Index, listItemDataPatternClass.Rare, num == num2);
		// A just-completed pattern overrides the normal markers: the tick is hidden, and the go-to
		// image and the red dot are shown.
		if (listItemDataPatternClass.JustCompleted)
		{
			((Component)_completionTick).gameObject.SetActive(value: false);
			((Component)_gotoFishImage).gameObject.SetActive(value: true);
			((Component)_redDot).gameObject.SetActive(value: true);
		}
		else if (((Component)_redDot).gameObject.activeInHierarchy)
		{
			((Component)_redDot).gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Picks rewards from the pond data in this order: a pattern-specific key such as
	/// "patternRare05", then the default for the rarity, then "patternDefault". The icons are drawn
	/// faded at 0.3 alpha until the pattern is complete.
	/// </summary>
	protected void UpdateRewardIcons(int inPatternIndex, bool inRare, bool inCollected)
	{
		string key = $"pattern{(inRare ? "Rare" : "Common")}{Common.ZeroPad(inPatternIndex, 2)}";
		JSONNode jSONNode = GameClass.Obj.PondData["rewards"];
		JSONNode jSONNode2 = null;
		if (jSONNode.ContainsKey(key))
		{
			jSONNode2 = jSONNode[key];
		}
		else if (inRare && jSONNode.ContainsKey("dragonRareDefault"))
		{
			jSONNode2 = jSONNode["dragonRareDefault"];
		}
		else if (!inRare && jSONNode.ContainsKey("dragonCommonDefault"))
		{
			jSONNode2 = jSONNode["dragonCommonDefault"];
		}
		else
		{
			jSONNode2 = jSONNode["patternDefault"];
		}
		if (jSONNode2 != null)
		{
			_rewardsPanel.UpdateRewardIcons(jSONNode2);
			_rewardsPanel.SetAlpha(inCollected ? 1f : 0.3f);
		}
	}

	/// <summary>
	/// Does nothing while no colour of the pattern is owned, so empty patterns cannot open the
	/// colours screen.
	/// </summary>
	private void ButtonTriggeredHandler()
	{
		uint patternMask = ((ListItemDataPatternClass)(object)Data).PatternMask;
		if (patternMask != 0)
		{
			GameClass.Obj.GameData.Context = Data;
			GameController.Obj.screenNavigator.Push("DragonsColours");
		}
	}
}
