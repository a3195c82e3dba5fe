/*
 * A list row for a saved game account that shows when the game was last played, its pearls and its
 * dragon points. Pressing the row asks the player to confirm, then restores that account by its
 * Uid. Initialise wires the button and its label, and RunTimeReset fills the texts from the row's
 * data.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using lib.utils;
using lib.locale;
using UnityEngine.Events;

public class ListItemAccountClass : ListItemBaseClass {

	#region Tweak Values
	[SerializeField]
	private RipplingButtonClass _listItemButton;
	[SerializeField]
	private Text _lastPlayedText;
	[SerializeField]
	private Text _pearlCountText;
	[SerializeField]
	private Text _dragonPointCountText;
	#endregion

	#region Main Implementation
	public override void Initialise() {
		base.Initialise();
		// Assignment replaces any earlier callback rather than adding another one.
		_listItemButton.RippleEndEvent = ListItemTriggeredHandler;
		_listItemButton.GetComponentInChildren<Text>(true).text = Loc.T("Restore", "IDS_RESTORE");
	}

	public override void RunTimeReset() {
		base.RunTimeReset();
		if(Data != null) {
			ListItemDataAccountClass accountData = Data as ListItemDataAccountClass;
			string uiTime = Common.DelayToString(accountData.LastPlayedFromNowInSeconds);
			_lastPlayedText.text = Loc.T("Last played " + uiTime + " ago.", "IDS_LAST_PLAYED", uiTime);
			_pearlCountText.text = ""+accountData.PremiumCurrency;
			_dragonPointCountText.text = ""+accountData.DragonPoints;
		}
	}

	void ListItemTriggeredHandler ()
	{
		string pearlCurrency = Loc.T ("Pearls", "IDS_PEARLS_LABEL");
		string dpCurrency = Loc.T ("Dragon Points", "IDS_DRAGON_POINTS");
		// Built from the texts on screen, so it matches the last RunTimeReset.
		string message = dpCurrency + ": " + _dragonPointCountText.text + "\n" + pearlCurrency + ": " + _pearlCountText.text + "\n" + _lastPlayedText.text;

		AlertManager.ShowAlertYesNo(
			message,
			Loc.T("Restore this game?", "IDS_CONFIRM_GAME_RESTORE"),
			AlertClass.Type.ALERT_WARNING,
			RestoreDataHandler);
	}

	void RestoreDataHandler ()
	{
		// Reads the Uid from the current Data at the moment of confirmation.
		string inUid = (Data as ListItemDataAccountClass).Uid;
		GameClass.Obj.RestoreAccount (inUid);
	}
	#endregion
}
