/*
 * Shows one egg incubation slot, either empty or holding an egg. `RunTimeReset` binds the egg and
 * picks the initial state. `Update` then polls the remaining time every frame to refresh the
 * countdown and progress bar, and it switches once to the ready view. Pressing the row opens egg
 * details for the bound egg.
 */
using System.Runtime.CompilerServices;
using lib.locale;
using lib.utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListItemEggsClass : ListItemBaseClass
{
	[SerializeField]
	protected RectTransform _slotEmpty;

	[SerializeField]
	protected RectTransform _slotData;

	[SerializeField]
	protected GameObject _slotDataReady;

	[SerializeField]
	protected GameObject _slotDataProgress;

	[SerializeField]
	protected GameObject _slotDataCountdown;

	[SerializeField]
	protected Text _emptyText;

	[SerializeField]
	protected Text _leftBracketText;

	[SerializeField]
	protected Text _slotDataReadyText;

	[SerializeField]
	protected Text _slotDataCountdownText;

	[SerializeField]
	protected EggClass _uiEgg;

	[SerializeField]
	protected Gauge _slotDataProgressBarGauge;

	protected EggDataClass _eggData;

	protected string _hatchInText;

	private bool _isEggReady;

	public override void Initialise()
	{
		base.Initialise();
		_slotDataReadyText.text = Loc.T("Ready!", "IDS_EGG_LIST_EGG_READY");
		_emptyText.text = Loc.T("Empty", "IDS_EGG_LIST_EMPTY");
		// Reads `Data` here, so the row data must be assigned before `Initialise` is called.
		_leftBracketText.text = "[" + ((ListItemDataEggClass)(object)Data).EggCount + ".";
		_hatchInText = Loc.T("Hatch in", "IDS_EGG_LIST_HATCH_IN");
		((UnityEvent)ButtonEvent).AddListener(new UnityAction(ButtonTriggeredHandler));
	}

	public override void RunTimeReset()
	{
		// Clears the previous egg first, so an empty slot cannot open details for a stale egg.
		_eggData = null;
		if (Data == null)
		{
			return;
		}
		ListItemDataEggClass listItemDataEggClass = (ListItemDataEggClass)(object)Data;
		bool flag = listItemDataEggClass.Egg == null;
		if (!flag)
		{
			_eggData = listItemDataEggClass.Egg;
			// An egg counts as ready once its remaining seconds drop below zero.
			_isEggReady = _eggData.ClientSecondsRemainingUntilHatch < 0;
			// Uses the egg view under the data slot, including inactive children.
			_uiEgg = ((Component)_slotData).GetComponentInChildren<EggClass>(true);
			_uiEgg.Initialise(_eggData, EggClass.EggMode.INCUBATING);
			_uiEgg.alpha = 1f;
		}
		((Component)_slotData).gameObject.SetActive(!flag);
		((Component)_slotEmpty).gameObject.SetActive(flag);
		// When the slot is empty, `inNotEmpty` is false, so all three state views are hidden
		// whatever `_isEggReady` holds.
		UpdateUIVisibilityFromEggState(_isEggReady, !flag);
	}

	private void Update()
	{
		if ((Object)_uiEgg != (Object)null && ((Behaviour)_uiEgg).isActiveAndEnabled)
		{
			_uiEgg.FrameUpdate();
			// Ready eggs are skipped, so the switch to the ready view happens only once.
			if (_eggData != null && !_isEggReady)
			{
				if (_eggData.ClientSecondsRemainingUntilHatch < 0)
				{
					UpdateUIVisibilityFromEggState(inEggReady: true, inNotEmpty: true);
					_isEggReady = true;
				}
				else
				{
					// Shows one second more than remains, so a remaining value of 0 displays as 1
					// second rather than zero.
					_slotDataCountdownText.text = _hatchInText + " " + Common.DelayToFullString(_eggData.ClientSecondsRemainingUntilHatch + 1) + " ";
					_slotDataProgressBarGauge.Value = _eggData.PercentageOfIncubationComplete;
				}
			}
		}
	}

	private void UpdateUIVisibilityFromEggState(bool inEggReady, bool inNotEmpty)
	{
		_slotDataCountdown.SetActive(!inEggReady && inNotEmpty);
		_slotDataProgress.SetActive(!inEggReady && inNotEmpty);
		_slotDataReady.SetActive(inEggReady && inNotEmpty);
	}

	/// <summary>
	/// Empty slots ignore presses.
	/// </summary>
	private void ButtonTriggeredHandler()
	{
		if (_eggData != null)
		{
			GameClass.Obj.GameData.Context = _eggData;
			GameController.Obj.screenNavigator.Push("EggDetails");
		}
	}
}
