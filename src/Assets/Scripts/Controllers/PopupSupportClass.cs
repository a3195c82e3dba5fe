/*
 * Shows the support chat history and sends new messages to support. Show subscribes to the history
 * response and requests it, and StartHide unsubscribes, so responses are handled only while the
 * popup is open. The handler fills the email field, builds the log from decoded messages up to a
 * character limit, enables the send button and scrolls to the newest message. Sending a message
 * also appends it to the log locally.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using SimpleJSON;
using lib.utils;


public class PopupSupportClass : PopupBaseClass
{
	[SerializeField] private InputField _email;
	[SerializeField] private InputField _input;
	[SerializeField] private Text _log;
	[SerializeField] private Button _sendButton;
	[SerializeField] protected Text _emailLabel;

	/// <summary>
	/// Caps the combined length of the decoded message texts, not counting the headers that
	/// FormatMessage adds.
	/// </summary>
	private const int TEXT_LENGTH_LIMIT = 12000;

	protected override void Initialise(){
		_title.text = lib.locale.Loc.T ("Support", "IDS_SUPPORT_TITLE");
		base.Initialise ();
		
		_emailLabel.text = lib.locale.Loc.T ("Email:", "IDS_SUPPORT_EMAIL");
		_log.text = lib.locale.Loc.T ("Loading...", "IDS_SUPPORT_LOADING");
		
		_sendButton.GetComponentInChildren<Text>().text = lib.locale.Loc.T ("Send", "IDS_SUPPORT_SEND_BUTTON");
		_sendButton.GetComponent<Button>().onClick.AddListener(SendButtonTriggeredHandler);
		// Enabled only once the history has loaded in GetSupportHistory_CompleteHandler.
		_sendButton.interactable = false;
	}
	
	protected override System.Collections.IEnumerator Fade(float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete){
		// dirty hack to make sure the general popup fade always completes first
		return base.Fade(inTargetAlpha, inDelay + 0.00011f, inTransitionDuration, inTransition, inOnComplete);
	}
	
	public override void Show(float inFadeTime = 0.401f){
		base.Show(inFadeTime);
		//
		GameClass.Obj.ServerPhp.ServerResponseGetSupportHistory += GetSupportHistory_CompleteHandler;
		GameClass.Obj.ServerPhp.GetSupportHistory();
	}
	
	public override void StartHide(float inFadeTime = 0.402f){
		GameClass.Obj.ServerPhp.ServerResponseGetSupportHistory -= GetSupportHistory_CompleteHandler;
		base.StartHide(inFadeTime);
	}
	
	private void GetSupportHistory_CompleteHandler(object sender, ServerResponseEventArgs inEvent){
		URLVariables data = inEvent.data;
		
		if(data.getSingleValue("result") == "ok"){
			bool offline = false;
			// When tryGetSingleBoolValue succeeds, the no-connection alert is shown and its
			// callback hides the popup; no history is loaded on this path.
			if (data.tryGetSingleBoolValue ("offline", out offline)) {
				AlertManager.ShowAlertOk (lib.locale.Loc.T ("There is no connection to the Server at the moment. Please try again when you have a connection.", "IDS_SUPPORT_NO_CONNECTION_MESSAGE"), null, AlertClass.Type.ALERT_INFO, ()=>{StartHide(BACKGROUND_FADE_OUT_TIME);});
			} else {
				if (data.getSingleValue ("email") != string.Empty) {
					_email.text = Base64.decode (data.getSingleValue ("email"));
				}
			
				
				JSONNode historyData = JSON.Parse (data.getSingleValue ("data"));
				string logString = string.Empty;
				int accumulatedTextLength = 0;
				_sendButton.interactable = true;
				// Messages are read newest first, and each is put in front of the log, so the log
				// reads oldest to newest while the limit keeps the newest. For example, with texts
				// of 5000, 5000 and 3000 characters, newest first, the first two total 10000 and
				// the third would make 13000, so the loop stops and only the two newest are shown.
				foreach (JSONNode history in historyData.Children.OrderByDescending(o=>o["created"].AsInt).ToList()) {
					// Entries missing any of the three keys are skipped and add nothing to the
					// length.
					if (history.ContainsKey ("admin") && history.ContainsKey ("text") && history.ContainsKey ("created")) {
						string text = Base64.decode (history ["text"].Value);
						int length = text.Length;
						if (accumulatedTextLength + length < TEXT_LENGTH_LIMIT) {
							accumulatedTextLength += length;
							logString = FormatMessage ((history ["admin"].AsInt != 0), text, history ["created"].AsInt) + logString;
						} else {
							break;
						}
					}
				}
				_log.text = logString;
				ScrollToBottom ();
			}
		}
	}

	void ScrollToBottom() {
		// Run here so the rect height read below matches the text just set.
		_log.GetComponent<ContentSizeFitter> ().SetLayoutVertical(); //update before scrolling to bottom
		RectTransform logRectTransform = _log.GetComponent<RectTransform>();
		float canvasHeight = _log.transform.parent.GetComponent<RectTransform> ().rect.height; //height of your canvas
		float contentHeight = logRectTransform.rect.height;

		if (contentHeight > canvasHeight) {
			Vector3 targetPos = logRectTransform.anchoredPosition3D;
			// Shifts the text up by the overflow. For example, content 800 high in a parent 500
			// high moves it to y 300.
			targetPos.y = contentHeight - canvasHeight;
			logRectTransform.anchoredPosition3D = targetPos;
		}
	}
	
	private void SendButtonTriggeredHandler(){
		if(_input.text.Length > 0){
			GameClass.Obj.ServerPhp.SendSupportMessage(_email.text, _input.text);
			// Stamped with the current server time, so the new entry is labelled 'Recently'.
			_log.text += FormatMessage (false, _input.text, GameClass.Obj.ServerTimeNow);
			_input.text = string.Empty;
			//
			ScrollToBottom ();
		}
	}
	
	private string FormatMessage(bool inAdmin, string inMessage, int inServerTimeOfMessageCreation) {
		int timeOffset = GameClass.Obj.ServerTimeNow - inServerTimeOfMessageCreation;
		string timeString;
		// Messages under five seconds old show 'Recently'; older ones show the string from
		// DelayToString.
		if (timeOffset < 5) {
			timeString = lib.locale.Loc.T ("Recently", "IDS_RECENTLY");
		} else {
			timeString = lib.utils.Common.DelayToString (timeOffset);
		}
		string messageAuthor = (inAdmin) ? lib.locale.Loc.T ("Support", "IDS_SUPPORT") : lib.locale.Loc.T ("You", "IDS_YOU");
		return "<color=#000000><size=14>" + messageAuthor + " (" + timeString + "):</size></color>\n" + inMessage + "\n\n";
	}
}
