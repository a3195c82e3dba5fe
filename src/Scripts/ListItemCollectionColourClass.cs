/*
 * Row for one colour variant of a fish pattern. It splits the colour index into base and spot
 * colour, then shows the name and swatches. When collected it also shows a tick, a glow, a clone
 * button with its price and the drawn fish; otherwise it shows a silhouette.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using lib.utils;
using lib.locale;

public class ListItemCollectionColourClass : ListItemFishBaseClass {

	[SerializeField]
	protected Text _clonePriceLabel;
	[SerializeField]
	protected Text _clonePriceCount;
	[SerializeField]
	protected Text _fishNameLabel;
	[SerializeField]
	protected Image _fishGlow;
	[SerializeField]
	protected Image _completionTick;
	[SerializeField]
	protected Image _baseColourIndicator;
	[SerializeField]
	protected Image _spotColourIndicator;
	[SerializeField]
	protected Button _cloneButton;

	#region Main Logic
	public override void Initialise() {
		base.Initialise();
		_clonePriceLabel.text = Loc.T("Clone", "IDS_FISH_CLONE");
		// The clone button gets the generic click handler, like the row's own button in the base
		// class.
		_cloneButton.onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
	}

	public override void RunTimeReset() {
		if(Data != null) {
			ListItemDataColourClass data = (ListItemDataColourClass)Data;
			int patIndex = data.PatternIndex;
			int colIndex = data.ColourIndex;
			// Integer division already floors; for example, colIndex 19 gives base 2 and spot 3.
			int colBaseIndex = (int)Mathf.Floor(colIndex/8);
			int colSpotIndex = colIndex%8;
			bool collected = data.Collected;

			_fishNameLabel.text = FishNamesClass.Name(patIndex, colBaseIndex, colSpotIndex);

			_baseColourIndicator.color = GeneticsClass.BASE_COLOURS[colBaseIndex];
			_spotColourIndicator.color = GeneticsClass.SPOT_COLOURS[colSpotIndex];
			bool showTicks = collected;
			_completionTick.gameObject.SetActive(showTicks);
			_cloneButton.gameObject.SetActive(collected);

			if(collected) {
				// The price depends on whether the spot colour counts as rare.
				int clonePrice = GameShopClass.ClonePrice(GeneticsClass.IsRareColour(colSpotIndex));
				_clonePriceCount.text = "" + clonePrice;
			}

			_fishGlow.gameObject.SetActive(collected);

			if(collected) {
				CreateFishFromColourAndPatternIndex(patIndex, colBaseIndex, colSpotIndex, 11, false, false);
			}
			else{
				CreateSilhoutteFish();
			}
		}
	}
	#endregion

	#region Get Set
	public Button CloneButton {
		get{ return _cloneButton; }
	}
	#endregion
}
