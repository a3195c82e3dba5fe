/*
 * Shows one fish slot in one of three states: an occupied slot showing its koi, an unlocked empty
 * slot, or a locked slot with an add button and the next slot price. The unlock action is assigned
 * from outside through `UnlockButtonTriggered`.
 */
using System.Runtime.CompilerServices;
using lib.locale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListItemFishSlotClass : ListItemFishBaseClass
{
	[SerializeField]
	protected GameObject _slotData;

	[SerializeField]
	protected GameObject _slotEmpty;

	[SerializeField]
	protected RipplingButtonClass _slotAdd;

	[SerializeField]
	protected LevelGaugeClass _levelGauge;

	[SerializeField]
	protected Text _nameText;

	[SerializeField]
	protected Text _costText;

	[SerializeField]
	protected Text _descriptionText;

	[SerializeField]
	protected Text _emptyText;

	[SerializeField]
	protected Image _buttonImage;

	protected bool _triggerUnlockSlots;

	public override void Initialise()
	{
		base.Initialise();
		_emptyText.text = Loc.T("Empty", "IDS_FISH_SLOTS_EMPTY");
		_descriptionText.text = Loc.T("Add koi slot", "IDS_FISH_SLOTS_UNLOCK");
		// Delays gauge updates by the same fade delay the base class uses.
		_levelGauge.UpdateAfter = FADEDELAY;
	}

	public override void RunTimeReset()
	{
		if (Data != null)
		{
			ListItemDataFishSlotClass listItemDataFishSlotClass = (ListItemDataFishSlotClass)(object)Data;
			GeneticsClass genetics = listItemDataFishSlotClass.Genetics;
			// Only occupied slots show data and take clicks. The empty view needs an unlocked
			// slot, and the add button appears only while the slot is locked.
			_slotData.SetActive(genetics != null);
			((Graphic)_buttonImage).raycastTarget = genetics != null;
			_slotEmpty.SetActive(genetics == null && listItemDataFishSlotClass.Unlocked);
			((Component)_slotAdd).gameObject.SetActive(!listItemDataFishSlotClass.Unlocked);
			if (genetics != null)
			{
				_levelGauge.genetics = genetics;
				_uiKoi.ScaleByLevel(genetics.Level, 0.6f);
				CreateFishFromColourAndPatternIndex(genetics.SkinPatternIndex, genetics.ColourBaseIndex, genetics.ColourSpotIndex, genetics.Level, genetics.GetBoostSeconds(0) != 0, genetics.GetBoostSeconds(1) != 0);
				_nameText.text = genetics.DisplayName;
			}
			else if (!listItemDataFishSlotClass.Unlocked)
			{
				// The price is shown only for a locked slot.
				_costText.text = string.Empty + GameShopClass.NextFishSlotPrice();
			}
		}
	}

	public UnityAction UnlockButtonTriggered
	{
		set
		{
			// Runs the assigned action when the add button's ripple animation ends.
			_slotAdd.RippleEndEvent = value;
		}
	}
}
