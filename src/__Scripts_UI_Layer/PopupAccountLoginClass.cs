/*
 * Popup that lets the player link Facebook and game-services accounts, either to save progress or
 * to restore it. The static ShowInSaveMode and ShowInRestoreMode set a shared flag before calling
 * Show, and Show uses that flag to pick the title and image. Initialise localises the text, sets
 * both toggles from the current connection state and subscribes to connection events. Switching a
 * toggle on starts a connect behind a waiting alert with a 10-second timeout; switching it off
 * disconnects. Connection events resync the toggles and, while the popup is active, confirm and
 * close in save mode, or close and fetch games for the logged-in social IDs in restore mode.
 */
using UnityEngine;
using UnityEngine.UI;
using lib.locale;
using lib.utils;

public class PopupAccountLoginClass : PopupBaseClass
{
	public delegate void OnFadeOutCompleteEvent();
	/// <summary>
	/// Static callback, raised after the popup finishes fading out.
	/// </summary>
	public static PopupAccountLoginClass.OnFadeOutCompleteEvent OnFadeOutCompleteHandler;
	[SerializeField]
	private Text _accountsText;
	[SerializeField]
	private CustomToggleButton _facebookToggle;
	[SerializeField]
	private CustomToggleButton _gameServicesToggle;
	[SerializeField]
	private Text _gameServicesNoticeText;
	[SerializeField]
	private Image _popupImage;
	[SerializeField]
	private GameObject _gameServicesHolder;
	[SerializeField]
	private Text _gameServicesConnectedText;
	[SerializeField]
	private Toggle _gameServicesQuestionMark;
	[SerializeField]
	private GameObject _gameServicesTooltipObject;
	[SerializeField]
	private Text _gameServicesTooltipText;
	[SerializeField]
	private Image _gameServicesLogo;
	/// <summary>
	/// This is static so the static Show entry points can set it before Show reads it. The value
	/// persists between showings.
	/// </summary>
	private static bool _savingMode;
	private string _saveTitleText;
	private string _restoreTitleText;
	private Sprite _saveImage;
	private Sprite _restoreImage;

	protected override void Initialise()
	{
		base.Initialise();
		_saveTitleText = Loc.T( "Save Your Game", "IDS_LOGIN_POPUP_SAVE_TITLE", null );
		_restoreTitleText = Loc.T( "Restore Your Game", "IDS_LOGIN_POPUP_RESTORE_TITLE", null );
		_accountsText.text = Loc.T( "Social Accounts", "IDS_SOCIAL_ACCOUNTS", null );
		_facebookToggle.IsOn = FacebookClass.Obj.Connected;
		_facebookToggle.OnValueChangedByUser.AddListener( new UnityEngine.Events.UnityAction< bool >( this.ToggleFacebookChangeHandler ) );
		// This expects the toggle's first child Text to be the "On" label and the second the "Off"
		// label, in the order GetComponentsInChildren returns them.
		Text[] componentsInChildren = _facebookToggle.GetComponentsInChildren< Text >();
		componentsInChildren[ 0 ].text = Loc.T( "On", "IDS_ON", null );
		componentsInChildren[ 1 ].text = Loc.T( "Off", "IDS_OFF", null );
		// The game-services extras start hidden; only the logo, the notice and the toggle are
		// shown.
		_gameServicesHolder.gameObject.SetActive( false );
		_gameServicesConnectedText.gameObject.SetActive( false );
		_gameServicesTooltipObject.gameObject.SetActive( false );
		_gameServicesTooltipText.gameObject.SetActive( false );
		_gameServicesQuestionMark.gameObject.SetActive( false );
		_gameServicesLogo.gameObject.SetActive( true );
		_gameServicesNoticeText.text = Loc.T( "Login using Google Play Games to save your progress. You can restore it if you lose your game.", "IDS_LOGIN_POPUP_GOOGLE_PLAY_INFO", null );
		_gameServicesToggle.gameObject.SetActive( true );
		_gameServicesToggle.IsOn = GameServicesClass.Authenticated;
		_gameServicesToggle.OnValueChangedByUser.AddListener( new UnityEngine.Events.UnityAction< bool >( this.ToggleGameServicesChangeHandler ) );
		componentsInChildren = _gameServicesToggle.GetComponentsInChildren< Text >();
		componentsInChildren[ 0 ].text = Loc.T( "On", "IDS_ON", null );
		componentsInChildren[ 1 ].text = Loc.T( "Off", "IDS_OFF", null );
		this._saveImage = AssetBundles.AssetBundleManager.LoadSprite( "zkassets", "Icon-SaveData", false );
		this._restoreImage = AssetBundles.AssetBundleManager.LoadSprite( "zkassets", "Icon-RestoreData", false );
		// All three events share one handler, which reads Authenticated rather than looking at
		// which event fired.
		GameServicesClass.ServiceConnectedEvent += new System.EventHandler( this.GameServicesEventHandler );
		GameServicesClass.ServiceConnectionFailedEvent += new System.EventHandler( this.GameServicesEventHandler );
		GameServicesClass.ServiceDisconnectedEvent += new System.EventHandler( this.GameServicesEventHandler );
		FacebookClass.Obj.FacebookDisconnected += new System.EventHandler( this.FacebookEventHandler );
		FacebookClass.Obj.FacebookConnectionCancelled += new System.EventHandler( this.FacebookEventHandler );
		FacebookClass.Obj.FacebookConnectionFailedGeneric += new System.EventHandler( this.FacebookEventHandler );
		FacebookClass.Obj.FacebookConnectedHandler += new System.EventHandler( this.FacebookEventHandler );
	}

	public override void Show( float inFadeTime = 0.401f )
	{
		base.Show( inFadeTime );
		if ( _savingMode )
		{
			this._title.text = this._saveTitleText;
			this._popupImage.sprite = this._saveImage;
		}
		else
		{
			this._title.text = this._restoreTitleText;
			this._popupImage.sprite = this._restoreImage;
		}
	}

	public void HandleGameCenterQuestionMarkClicked()
	{
		this._gameServicesTooltipObject.gameObject.SetActive( !this._gameServicesTooltipObject.gameObject.activeSelf );
	}

	protected override void CloseButtonHandler()
	{
		if ( _savingMode )
		{
			string text = lib.locale.Loc.T( "We are not responsible for any loss of game progress. Logging in to your social accounts will allow us to save your game.", "IDS_LOGIN_POPUP_WARNING", null );
			// In save mode, OK on the warning runs the base close, and Cancel leaves the popup
			// open.
			AlertManager.ShowAlertOkCancel( text, null, AlertClass.Type.ALERT_WARNING, new UnityEngine.Events.UnityAction( base.CloseButtonHandler ), null, null, false );
		}
		else
		{
			base.CloseButtonHandler();
		}
	}

	protected override void OnFadeOutComplete()
	{
		base.OnFadeOutComplete();
		if ( OnFadeOutCompleteHandler != null )
		{
			OnFadeOutCompleteHandler();
		}
	}

	private void CheckLoginIfPopupIsActive( bool inIsConnected )
	{
		// Events that arrive while the popup is inactive only resync the toggles; no alerts are
		// shown and nothing closes.
		if ( base.gameObject.activeSelf )
		{
			AlertManager.HideWaitingForServerAlert();
			if ( inIsConnected )
			{
				if ( _savingMode )
				{
					AlertManager.ShowAlertOk( lib.locale.Loc.T( "You have successfully signed in.", "IDS_LOGIN_POPUP_SUCCESS", null ), null, AlertClass.Type.ALERT_SUCCESS, new UnityEngine.Events.UnityAction( this.ClosePopup ), null, false );
				}
				else
				{
					this.ClosePopup();
					GameClass.Obj.GetGamesFromLoggedInSocialIDs();
				}
			}
			else if ( _savingMode )
			{
				AlertManager.ShowAlertOk( lib.locale.Loc.T( "Login failed.", "IDS_LOGIN_POPUP_FAILED", null ), null, AlertClass.Type.ALERT_ERROR, null, null, false );
			}
		}
	}

	private void ClosePopup()
	{
		StartHide( BACKGROUND_FADE_OUT_TIME );
	}

	private void FacebookEventHandler( object sender, System.EventArgs e )
	{
		bool connected = FacebookClass.Obj.Connected;
		// The toggle is written only when it differs from the actual connection state.
		if ( this._facebookToggle.IsOn != connected )
		{
			this._facebookToggle.IsOn = connected;
		}
		this.CheckLoginIfPopupIsActive( connected );
	}

	public void ToggleFacebookChangeHandler( bool inBool )
	{
		if ( inBool )
		{
			// Switching on while already connected does nothing. Otherwise, the result of Connect
			// arrives through FacebookEventHandler, and SocialConnectionTimeoutHandler is passed
			// to the alert with a 10-second limit.
			if ( !FacebookClass.Obj.Connected )
			{
				AlertManager.ShowWaitingForServerAlert( lib.locale.Loc.T( "Connecting to social account...", "IDS_WFS_SOCIAL", null ), new BasicCallback( this.SocialConnectionTimeoutHandler ), 10f );
				FacebookClass.Obj.Connect();
				return;
			}
		}
		else
		{
			// The toggle is forced off after the disconnect. The disconnected event then reaches
			// FacebookEventHandler as well.
			FacebookClass.Obj.Disconnect();
			this._facebookToggle.IsOn = false;
		}
	}

	private void GameServicesEventHandler( object sender, System.EventArgs e )
	{
		bool authenticated = GameServicesClass.Authenticated;
		if ( this._gameServicesToggle.IsOn != authenticated )
		{
			this._gameServicesToggle.IsOn = authenticated;
		}
		this.CheckLoginIfPopupIsActive( authenticated );
	}

	private void ToggleGameServicesChangeHandler( bool inIsOn )
	{
		if ( inIsOn )
		{
			if ( !GameServicesClass.Authenticated )
			{
				AlertManager.ShowWaitingForServerAlert( lib.locale.Loc.T( "Connecting to social accounts...", "IDS_WFS_SOCIAL", null ), new BasicCallback( this.SocialConnectionTimeoutHandler ), 10f );
				GameServicesClass.Connect( null, false );
				return;
			}
		}
		else
		{
			GameServicesClass.Disconnect();
			this._gameServicesToggle.IsOn = false;
		}
	}

	private void SocialConnectionTimeoutHandler()
	{
		AlertManager.HideWaitingForServerAlert();
		AlertManager.ShowAlertOk( lib.locale.Loc.T( "Cannot connect to social account. Please try again later.", "IDS_SOCIAL_CONNECT_ERROR", null ), null, AlertClass.Type.ALERT_ERROR, null, null, false );
	}

	public static void ShowInSaveMode()
	{
		_savingMode = true;
		PopupManagerClass.Obj.GetPopup( typeof( PopupAccountLoginClass ) ).Show( DEFAULT_FADE_IN_TIME );
	}

	public static void ShowInRestoreMode()
	{
		_savingMode = false;
		PopupManagerClass.Obj.GetPopup( typeof( PopupAccountLoginClass ) ).Show( DEFAULT_FADE_IN_TIME );
	}
}
