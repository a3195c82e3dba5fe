/*
 * Lists the player's saved games that can be restored, built from a '~'-separated string by the
 * static UpdateDataList before the popup is shown. Show pauses communications ticking and
 * StartHide resumes it, so the two calls pair up across each showing. Show also sorts the shared
 * list and picks the title. After the fade-in, RefreshListItems fills the list collection one row
 * at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using lib.utils;

public class PopupRestoreGameClass : PopupBaseClass
{
	/// <summary>
	/// Static so UpdateDataList can fill it without a popup instance; every instance shares it.
	/// </summary>
	static List<ListItemDataAccountClass> _gameDataList;
	[SerializeField] RipplingButtonClass _differentAccountButton;
	[SerializeField] Text _differentAccountButtonTextComponent;
	[SerializeField] ListCollectionBaseClass _listCollection;
	[SerializeField] Text _connectedTextComponent;
	[SerializeField] GameObject _facebookLogo;
	[SerializeField] GameObject _gameServicesLogo;
	[SerializeField] Text _allSocialConnectedText;
	string _noDataTitle;
	string _hasDataTitle;
	
	protected override void Initialise(){
		base.Initialise ();
		//
		_listCollection.Initialise();
		_hasDataTitle = lib.locale.Loc.T ("Choose a game to restore", "IDS_RESTORE_POPUP_CHOOSE_GAME");
		_noDataTitle = lib.locale.Loc.T ("No games found", "IDS_RESTORE_POPUP_NO_GAMES");
		_connectedTextComponent.text = lib.locale.Loc.T ("Connected to: ", "IDS_RESTORE_POPUP_CONNECTED_TO");
		_subtitle.text = lib.locale.Loc.T ("Any game that has been played in the last 5 minutes will not be shown here.", "IDS_RESTORE_POPUP_WARNING");
		_allSocialConnectedText.text = lib.locale.Loc.T ("Can't find your game? If you have more social accounts, please sign out in Settings screen and login to a different social account.", "IDS_RESTORE_POPUP_REMINDER");
		_differentAccountButtonTextComponent.text = lib.locale.Loc.T ("Sign in with a different account", "IDS_RESTORE_POPUP_DIFFERENT_ACCOUNT");

		_differentAccountButton.RippleEndEvent += TriggerPopupAccountSettings;
	}
	
	public override void Show(float inFadeTime = 0.401f){
		GameClass.Obj.CommunicationsPauseTicking ();
		base.Show (inFadeTime);
		//
		bool gameServiceAuthenticated = GameServicesClass.Authenticated;
		if (_gameServicesLogo.activeSelf != gameServiceAuthenticated)
			_gameServicesLogo.SetActive (gameServiceAuthenticated);
		bool facebookAuthenticated = FacebookClass.Obj.Connected;
		if (_facebookLogo.activeSelf != facebookAuthenticated)
			_facebookLogo.SetActive (facebookAuthenticated);
		//
		bool isAnyLoginMethodOff = !(gameServiceAuthenticated && facebookAuthenticated);
		// The button and the reminder change together only when the button's state changes, which
		// keeps the reminder the opposite of the button.
		if (_differentAccountButton.gameObject.activeSelf != isAnyLoginMethodOff) {
			_differentAccountButton.gameObject.SetActive (isAnyLoginMethodOff);
			_allSocialConnectedText.gameObject.SetActive (!isAnyLoginMethodOff);
		}

		if (HasData()) {
			// Sorting by ascending seconds since last play puts the most recently played game
			// first.
			_gameDataList = _gameDataList.OrderBy(o=>o.LastPlayedFromNowInSeconds).ToList();
			_title.text = _hasDataTitle;
		} else {
			_title.text = _noDataTitle;
		}
	}
	
	public override void StartHide(float inFadeTime = 0.402f){
		GameClass.Obj.CommunicationsResumeTicking ();
		base.StartHide (inFadeTime);
	}
	
	protected override void OnFadeInComplete(){
		base.OnFadeInComplete();
		//
		if (HasData()) {
			StartCoroutine(RefreshListItems(0.1f));
		} else {
			_listCollection.SetHeightToNonScrollable();
		}
	}
	
	protected IEnumerator RefreshListItems(float inDelayTime = 0.1f){
		int dataCount = _gameDataList.Count; 
		// Each row waits inDelayTime before appearing. Existing rows are reused by index, and a
		// new row is made once i reaches the collection's count. For example, with three games and
		// one row already present, row 0 gets new data and rows 1 and 2 are created, about 0.1 s
		// apart.
		for(int i = 0; i < dataCount; i++){
			yield return new WaitForSeconds(inDelayTime);
			//
			if(i == _listCollection.Count){
				ListItemAccountClass item = PrefabInstantiator.Obj.MakeListItemAccount().GetComponent<ListItemAccountClass>();
				item.transform.SetParent(_listCollection.transform, false);
				item.Data = _gameDataList[i];
				_listCollection.AddItem(item);
			}else{
				_listCollection.ReplaceData(i, _gameDataList[i]);
				_listCollection.ShowItem(i);
			}
		}
	}
	
	private void TriggerPopupAccountSettings() {
		StartHide (BACKGROUND_FADE_OUT_TIME);
		PopupAccountLoginClass.ShowInRestoreMode ();
	}

	/// <summary>
	/// inGameListString is in a format: 'name_~age_pearlCount_byte(level|active)'+ '~' + ...
	/// </summary>
	public static void UpdateDataList(string inGameListString){
		if(_gameDataList != null){
			_gameDataList.Clear();
		}else{
			_gameDataList = new List<ListItemDataAccountClass>();
		}
		if(inGameListString != string.Empty){
			string[] gameDataElementList = inGameListString.Split(new char[] {'~'});
			if(gameDataElementList != null){
				// Walks the entries from last to first and skips empty ones, such as the one after
				// a trailing '~'. The order is later reset by the sort in Show.
				for(int i = gameDataElementList.Length - 1; i >= 0; i--){
					if(gameDataElementList[i] != null && gameDataElementList[i] != string.Empty){
						ListItemDataAccountClass data = new ListItemDataAccountClass(gameDataElementList[i]);
						// Games last played 300 seconds ago or less are left out, matching the
						// five-minute warning in the subtitle.
						if(data.LastPlayedFromNowInSeconds > 300)
							_gameDataList.Add(data);
					}
				}
			}
		}
	}

	public static bool HasData() {
		return _gameDataList!=null && _gameDataList.Count>0;
	}
}
