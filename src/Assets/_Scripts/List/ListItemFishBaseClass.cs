/*
 * A list entry that shows a koi preview: genetics become pattern and colour indices plus two boost
 * flags, the preview is built hidden at alpha 0, and later alpha changes reach it only once it is
 * initialised.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;
using lib.locale;

public class ListItemFishBaseClass : ListItemBaseClass
{
	[SerializeField]
	protected FishAnimationClass _uiKoi;

	public override void Initialise()
	{
		base.Initialise();
	}

	protected void CreateFishFromGenetics(GeneticsClass inGenetics)
	{
		if (inGenetics != null)
		{
			// A boost flag is true when that slot's boost seconds are nonzero: slot 0 sets
			// agility, slot 1 sets speed.
			CreateFishFromColourAndPatternIndex(inGenetics.SkinPatternIndex, inGenetics.ColourBaseIndex, inGenetics.ColourSpotIndex, inGenetics.Level, inGenetics.GetBoostSeconds(0) != 0, inGenetics.GetBoostSeconds(1) != 0);
		}
	}

	protected void CreateFishFromColourAndPatternIndex(int inPatternIndex, int inBaseColourIndex = 0, int inSpotColourIndex = 3, int inFishLevel = 11, bool inHasAgilityBoost = false, bool inHasSpeedBoost = false)
	{
		_uiKoi.Initialise(inPatternIndex, inBaseColourIndex, inSpotColourIndex, inHasAgilityBoost, inHasSpeedBoost, true, 0f);
		// The preview starts invisible and only appears when the alpha setter gives it a value.
		_uiKoi.alpha = 0;
		_uiKoi.ForceFinUpdate();
	}

	protected void CreateSilhoutteFish()
	{
		CreateFishFromColourAndPatternIndex(-1, -1, -1);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (_uiKoi.Initialised)
		{
			_uiKoi.alpha = 0;
		}
	}

	public override float alpha
	{
		get
		{
			return base.alpha;
		}
		set
		{
			// The guard skips a preview that was never initialised, so the list item's own alpha
			// still updates.
			if (_uiKoi.Initialised)
			{
				_uiKoi.alpha = value;
			}
			base.alpha = value;
		}
	}
}
