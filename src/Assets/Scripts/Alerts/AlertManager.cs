/*
 * Keeps the list of showing alerts and creates each one on a new game object. The object goes
 * under the loading screen's canvas if there is one, else the game's alert canvas, else the scene
 * root. Wrappers add standard OK, Cancel, Yes, No or Close buttons. An event fires for each alert
 * shown through ShowAlert that ends up with at least one button. Only one waiting-for-server alert
 * is made at a time: repeated calls reuse and retext it, and the reference is dropped when it is
 * hidden, times out or is otherwise closed through AlertClosed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using lib.locale;
using lib.utils;

public static class AlertManager
{
	private static readonly List<AlertClass> _alerts = new List<AlertClass>();
	private static AlertWithDistractorClass _waitingForServerAlert;

	public static event EventHandler OnAlertWithButtonShown;

	public static List<AlertClass> CurrentAlerts
	{
		get { return _alerts; }
	}

	public static bool IsWaitingForServer
	{
		get { return _waitingForServerAlert != null; }
	}

	public static AlertClass ShowAlert(string text, string note, AlertClass.Type type, ButtonSpecifier[] buttons = null, Sprite icon = null, bool closeButton = false)
	{
		List<ButtonSpecifier> allButtons = new List<ButtonSpecifier>();
		if (buttons != null)
		{
			allButtons.AddRange(buttons);
		}
		if (closeButton)
		{
			// The Close button has no callback, so pressing it only closes the alert; it always
			// comes after any given buttons.
			allButtons.Add(new ButtonSpecifier(Loc.T("Close", "IDS_CLOSE"), null, true));
		}

		AlertClass alert = MakeAlert<AlertClass>(text, note, type, allButtons, icon);
		// The event fires after the alert is already in CurrentAlerts, with the alert as sender.
		// The waiting alert is made without ShowAlert, so it never raises the event.
		if (allButtons.Count > 0 && OnAlertWithButtonShown != null)
		{
			OnAlertWithButtonShown(alert, EventArgs.Empty);
		}
		return alert;
	}

	public static void ShowAlertOk(string text, string note = null, AlertClass.Type type = AlertClass.Type.ALERT_INFO, UnityAction okMethod = null, Sprite icon = null, bool closeButton = false)
	{
		ShowAlert(text, note, type, new ButtonSpecifier[] { new ButtonSpecifier(Loc.T("OK", "IDS_OK"), okMethod) }, icon, closeButton);
	}

	public static void ShowAlertOkCancel(string text, string note, AlertClass.Type type, UnityAction okMethod, UnityAction cancelMethod = null, Sprite icon = null, bool closeButton = false)
	{
		ShowAlert(text, note, type, new ButtonSpecifier[] {
			new ButtonSpecifier(Loc.T("OK", "IDS_OK"), okMethod),
			new ButtonSpecifier(Loc.T("Cancel", "IDS_CANCEL"), cancelMethod, true) }, icon, closeButton);
	}

	public static void ShowAlertYesNo(string text, string note, AlertClass.Type type, UnityAction yesMethod, UnityAction noMethod = null, Sprite icon = null, bool closeButton = false)
	{
		ShowAlert(text, note, type, new ButtonSpecifier[] {
			new ButtonSpecifier(Loc.T("Yes", "IDS_YES"), yesMethod),
			new ButtonSpecifier(Loc.T("No", "IDS_NO"), noMethod, true) }, icon, closeButton);
	}

	public static AlertWithDistractorClass ShowWaitingForServerAlert(string text = null, BasicCallback timeoutCallback = null, float timeoutSeconds = 0f)
	{
		if (_waitingForServerAlert == null)
		{
			_waitingForServerAlert = MakeAlert<AlertWithDistractorClass>(text, null, AlertClass.Type.ALERT_INFO, null, null);
		}
		else
		{
			_waitingForServerAlert.Text = text;
			Debug.Log("ALERT: " + _waitingForServerAlert);
		}

		// Clears any alternating text left from an earlier call, so a plain call stops
		// alternation. The timeout is replaced too, and 0 seconds turns it off.
		_waitingForServerAlert.SetAlternateText(null);
		_waitingForServerAlert.SetTimeout(timeoutCallback, timeoutSeconds);
		return _waitingForServerAlert;
	}

	public static void ShowWaitingForServerAlternatingMessageAlert(string text, string alternateText)
	{
		// The alternate text has to be set after ShowWaitingForServerAlert, because that call
		// clears it.
		ShowWaitingForServerAlert(text).SetAlternateText(alternateText);
	}

	public static void HideWaitingForServerAlert()
	{
		// The field is cleared before Destroy, so a new waiting alert can be made at once, even
		// from code run during the close.
		AlertWithDistractorClass alert = _waitingForServerAlert;
		if (alert != null)
		{
			_waitingForServerAlert = null;
			alert.Destroy();
		}
	}

	public static void AlertClosed(AlertClass inAlert)
	{
		// Called from AlertClass.Close; removing an alert that is not in the list does nothing.
		_alerts.Remove(inAlert);
		if (inAlert == _waitingForServerAlert)
		{
			_waitingForServerAlert = null;
		}
	}

	private static T MakeAlert<T>(string inText, string inNote, AlertClass.Type inType, IList<ButtonSpecifier> inButtons, Sprite inIcon) where T : AlertClass
	{
		GameObject alertObject = new GameObject("Alert");
		Transform alertLayer = AlertLayer;
		if (alertLayer != null)
		{
			alertObject.transform.SetParent(alertLayer, false);
		}

		T alert = alertObject.AddComponent<T>();
		alert.Initialise(inText, inNote, inType, inButtons, inIcon);
		// The alert is added only after Initialise, so the list never holds an alert without its
		// labels and buttons.
		_alerts.Add(alert);
		Debug.Log("ALERT: " + alert);
		return alert;
	}

	private static Transform AlertLayer
	{
		get
		{
			if (ScreenLoadingClass.Obj != null && ScreenLoadingClass.Obj.LoadingScreenCanvas != null)
			{
				return ScreenLoadingClass.Obj.LoadingScreenCanvas.transform;
			}
			if (GameController.Obj != null && GameController.Obj.AlertCanvas != null)
			{
				return GameController.Obj.AlertCanvas.transform;
			}
			return null;
		}
	}
}
