/*
 * Runs the settings panel: Initialise localises the labels, sets each toggle from the current
 * audio, social and game services state, and attaches handlers that push the user's changes back
 * out. Connection events are routed to handlers that re-read the real state and correct the
 * matching toggle, so changes made elsewhere show on screen. The restore button waits while a
 * connection is in progress, fetches games once a service is connected, or else opens the account
 * login popup. The pond effects row is set up at once, deferred until the snow emitter
 * initialises, or destroyed when those effects are not allowed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;
using lib.locale;

public class ScreenSettingsClass : ScreenPanelBaseClass
{
	[SerializeField] private Text _audioLabel;
	[SerializeField] private Text _soundLabel;
	[SerializeField] private CustomToggleButton _soundToggle;
	[SerializeField] private Text _musicLabel;
	[SerializeField] private CustomToggleButton _musicToggle;
	
	[SerializeField] private Text _socialConnectionLabel;
	[SerializeField] private CustomToggleButton _facebookToggle;
	[SerializeField] private CustomToggleButton _gameSocialPlatformToggle;

	[SerializeField] private Text _restoreLabel;
	[SerializeField] private Button _restoreButton;

	// Game Center/Game Play Services objects.
	[SerializeField] private Text _gameServicesConnectedText;
	[SerializeField] private Toggle _gameServicesQuestionMark;
	/// <summary>
	/// Hidden on every SetActive call and flipped by HandleGameCenterQuestionMarkClicked.
	/// </summary>
	[SerializeField] private GameObject _gameServicesTooltipObject;
	[SerializeField] private Text _gameServicesTooltipText;
	[SerializeField] private Image _gameServicesLogo;

	[SerializeField] private Text _buildInfoWarningLabel;
	[SerializeField] private Button _buildInfoButton;
	[SerializeField] private Text _buildInfoButtonText;

	[SerializeField] private Text _miscellaneousLabel;
	[SerializeField] private Button _resetCacheButton;
	[SerializeField] private Text _resetCacheButtonText;
	[SerializeField] private Button _deleteAllDataButton;

	/// <summary>
	/// The snow section may be left unassigned; Initialise then skips all snow setup.
	/// </summary>
	[Header("Snow Section")]
	[SerializeField] private GameObject _snowSection;
	[SerializeField] private Text _snowLabel;
	[SerializeField] private CustomToggleButton _snowToggle;
	
	#region ScreenPanelBaseClass overrides
	
	protected override void Initialise()
	{
		_headerTitle = Loc.T("Settings", "IDS_SETTINGS_HEADER");
		
		base.Initialise();
		
		// Setup the audio parts.
		_audioLabel.text = Loc.T("Audio", "IDS_SETTINGS_AUDIO");
		_soundLabel.text = Loc.T("Sound", "IDS_SETTINGS_SOUND");
		// Takes the toggle's Text children in hierarchy order, with the first getting On and the
		// second Off, so each toggle needs at least two Text children in that order. Each toggle's
		// state is assigned before its listener is attached, so the initial value never reaches
		// the handler through that listener.
		Text[] onOffStrings = _soundToggle.GetComponentsInChildren<Text>();
		onOffStrings[0].text = Loc.T("On", "IDS_ON");
		onOffStrings[1].text = Loc.T("Off", "IDS_OFF");
		// Setup the current state.
		_soundToggle.IsOn = AudioClass.SoundOn;
		// Setup the event listener.
		_soundToggle.OnValueChangedByUser.AddListener(ToggleSwitchSoundChangeHandler);
		
		_musicLabel.text = Loc.T("Music", "IDS_SETTINGS_MUSIC");
		onOffStrings = _musicToggle.GetComponentsInChildren<Text>();
		onOffStrings[0].text = Loc.T("On", "IDS_ON");
		onOffStrings[1].text = Loc.T("Off", "IDS_OFF");
		// Setup the current state.
		_musicToggle.IsOn = AudioClass.MusicOn;
		// Setup the event listener.
		_musicToggle.OnValueChangedByUser.AddListener(ToggleSwitchMusicChangeHandler);

		// Setup the social connection state.
		_socialConnectionLabel.text = Loc.T("Social Accounts", "IDS_SOCIAL_ACCOUNTS");
		onOffStrings = _facebookToggle.GetComponentsInChildren<Text>();
		onOffStrings[0].text = Loc.T("On", "IDS_ON");
		onOffStrings[1].text = Loc.T("Off", "IDS_OFF");
		// Setup the current state.
		_facebookToggle.IsOn = FacebookClass.Obj.Connected;
		// Setup the event listener.
		_facebookToggle.OnValueChangedByUser.AddListener(ToggleFacebookChangeHandler);

		// Add facebook listeners.
		FacebookClass.Obj.FacebookConnectedHandler += FacebookEventHandler;
		// Connected, disconnected, cancelled and failed all go to one handler, which re-reads
		// Connected rather than using the event arguments.
		FacebookClass.Obj.FacebookDisconnected += FacebookEventHandler;
		FacebookClass.Obj.FacebookConnectionCancelled += FacebookEventHandler;
		FacebookClass.Obj.FacebookConnectionFailedGeneric += FacebookEventHandler;
		
		// Setup the rest.
		_gameServicesLogo.gameObject.SetActive(true);
		// Of the game services status parts, only the logo starts visible; the tooltip text,
		// connected text and question mark stay hidden.
		_gameServicesTooltipText.gameObject.SetActive(false);
		_gameServicesConnectedText.gameObject.SetActive(false);
		_gameServicesQuestionMark.gameObject.SetActive(false);
		
		_gameSocialPlatformToggle.gameObject.SetActive(true);
		
		onOffStrings = _gameSocialPlatformToggle.GetComponentsInChildren<Text>();
		onOffStrings[0].text = Loc.T("On", "IDS_ON");
		onOffStrings[1].text = Loc.T("Off", "IDS_OFF");
		// Setup the current state.
		_gameSocialPlatformToggle.IsOn = GameServicesClass.Authenticated;
		// Setup the event listener.
		_gameSocialPlatformToggle.OnValueChangedByUser.AddListener(ToggleGameSocialPlatformChangeHandler);

		// Add the event listeners.
		GameServicesClass.ServiceConnectedEvent += GameServicesEventHandler;
		// Each game services outcome routes to GameServicesEventHandler, which re-reads
		// Authenticated.
		GameServicesClass.ServiceConnectionFailedEvent += GameServicesEventHandler;
		GameServicesClass.ServiceDisconnectedEvent += GameServicesEventHandler;

		// Miscellaneous section.
		_miscellaneousLabel.text = Loc.T("Miscellaneous", "IDS_MISCELLANEOUS");
		_restoreLabel.text = Loc.T("Restore Game", "IDS_RESTORE_GAME");
		// Restore goes through TryRestoreGameOrShowAccountLogin, which may defer itself until
		// connections settle.
		_restoreButton.onClick.AddListener(TryRestoreGameOrShowAccountLogin);
		_resetCacheButtonText.text = Loc.T("Clear Cache", "IDS_SETTINGS_CLEAR_CACHE");
		_resetCacheButton.onClick.AddListener(ClearCacheTriggeredHandler);
		_deleteAllDataButton.gameObject.SetActive(false);

		// Build Info.
		_buildInfoWarningLabel.text = Loc.T("Tap to copy the player ID below and paste it somewhere safe.", "IDS_BUILD_INFO_WARNING_LABEL");
		_buildInfoButtonText.text = GameClass.BuildInfo;
		_buildInfoButton.onClick.AddListener(GameClass.OnBuildInfoLabelTriggered);

		// Snow settings.
		bool snowSectionExists = (_snowSection != null && _snowSection.gameObject != null);
		if(snowSectionExists)
		{
			if(SnowParticleEmitter.AllowPondParticles)
			{
				// If the emitter is ready, the row is filled now; otherwise the row stays hidden
				// and SetupSnowSection runs from OnInitialised.
				if(SnowParticleEmitter.Initialised)
				{
					SetupSnowSection();
				}
				else
				{
					_snowSection.SetActive(false);
					SnowParticleEmitter.OnInitialised += SetupSnowSection;
				}
			}
			else
			{
				// When pond particles are not allowed, the row is destroyed rather than hidden.
				Destroy(_snowSection.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Hides the tooltip on every show and hide before the base class runs, so the panel never
	/// opens with a tooltip left visible from before.
	/// </summary>
	public override void SetActive(bool inActive)
	{
		// Safety setting.
		_gameServicesTooltipObject.gameObject.SetActive(false);
		
		base.SetActive(inActive);
	}
	
	#endregion
	
	/// <summary>
	/// Switches the tooltip between shown and hidden by inverting its own active flag.
	/// </summary>
	public void HandleGameCenterQuestionMarkClicked()
	{
		_gameServicesTooltipObject.gameObject.SetActive(!_gameServicesTooltipObject.gameObject.activeSelf);
	}

	private void SetupSnowSection()
	{
		// Unsubscribes first so a deferred call runs only once; when called directly with no
		// subscription, removing the absent delegate changes nothing.
		SnowParticleEmitter.OnInitialised -= SetupSnowSection;

		_snowLabel.text = Loc.T("Pond Effects", "IDS_POND_EFFECTS");
		Text[] onOffStrings = _snowToggle.GetComponentsInChildren<Text>();
		onOffStrings[0].text = Loc.T("On", "IDS_ON");
		onOffStrings[1].text = Loc.T("Off", "IDS_OFF");
		// Setup the current state.
		_snowToggle.IsOn = SnowParticleEmitter.IsOn;
		// Setup the event listener.
		_snowToggle.OnValueChangedByUser.AddListener((bool isSnowOn) =>
		                                             {
			SnowParticleEmitter.IsOn = isSnowOn;
		});

		// The row becomes visible only after its labels, state and listener are in place.
		_snowSection.SetActive(true);
	}
	
	#region User input handling
	
	//============================================================================================================
	public void ToggleSwitchSoundChangeHandler(bool inBool)
	{
		// Update the current prefs.
		AudioClass.SoundOn = inBool;
		// Both AudioClass and GameClass are updated, keeping the two sound flags in step.
		GameClass.Obj.FlagSound = inBool;
	}
	
	//============================================================================================================
	public void ToggleSwitchMusicChangeHandler(bool inBool)
	{
		// Update the current prefs.
		AudioClass.MusicOn = inBool;
		// Same pairing as for sound, applied to music.
		GameClass.Obj.FlagMusic = inBool;
	}
	
	//============================================================================================================
	public void ToggleFacebookChangeHandler(bool inBool)
	{
		// Turning on connects only when not already connected, while turning off always calls
		// Disconnect. When a connection event later fires, FacebookEventHandler sets the toggle to
		// the real state.
		if (inBool)
		{
			if (!FacebookClass.Obj.Connected)
			{
				FacebookClass.Obj.Connect();
			}
		}
		else
		{
			FacebookClass.Obj.Disconnect();
		}
	}

	private void TryRestoreGameOrShowAccountLogin()
	{
		// The authentication flow can show several different dialogs, so wait here to make sure we can go ahead.
		if (FacebookClass.Obj.Connecting || GameServicesClass.Connecting)
		{
			// SocialConnectionTimeoutHandler is handed to the waiting alert and, when called,
			// drops both subscriptions and shows an error. Meanwhile
			// CheckReadyToGetGamesFromSocialIDs listens for either service's connected event.
			AlertManager.ShowWaitingForServerAlert(Loc.T("Connecting to social accounts...", "IDS_WFS_SOCIAL"), SocialConnectionTimeoutHandler, 10f);
			
			FacebookClass.Obj.FacebookConnectedHandler += CheckReadyToGetGamesFromSocialIDs;
			GameServicesClass.ServiceConnectedEvent += CheckReadyToGetGamesFromSocialIDs;
		}
		else if (FacebookClass.Obj.Connected || GameServicesClass.Authenticated)
		{
			// Reached when nothing is connecting and at least one service is connected.
			GameClass.Obj.GetGamesFromLoggedInSocialIDs();
		}
		else
		{
			// Neither service is connected or connecting, so the login popup opens in restore
			// mode.
			PopupAccountLoginClass.ShowInRestoreMode();
		}
	}

	private void SocialConnectionTimeoutHandler()
	{
		// Drops both subscriptions first so a connection finishing after this point cannot restart
		// the restore flow.
		FacebookClass.Obj.FacebookConnectedHandler -= CheckReadyToGetGamesFromSocialIDs;
		GameServicesClass.ServiceConnectedEvent -= CheckReadyToGetGamesFromSocialIDs;

		AlertManager.HideWaitingForServerAlert();
		AlertManager.ShowAlertOk(Loc.T("Cannot connect to social account. Please try again later.", "IDS_SOCIAL_CONNECT_ERROR"), null, AlertClass.Type.ALERT_ERROR);
	}

	private void CheckReadyToGetGamesFromSocialIDs(object sender, EventArgs e)
	{
		// Both connections have finished.
		if (!FacebookClass.Obj.Connecting && !GameServicesClass.Connecting)
		{
			// Unsubscribes before calling back in, so later connected events do not run the
			// restore flow again.
			FacebookClass.Obj.FacebookConnectedHandler -= CheckReadyToGetGamesFromSocialIDs;
			GameServicesClass.ServiceConnectedEvent -= CheckReadyToGetGamesFromSocialIDs;

			// Divert back to the method this flow originally triggered from.
			TryRestoreGameOrShowAccountLogin();
		}
	}
	
	//============================================================================================================
	private void ToggleGameSocialPlatformChangeHandler(bool inIsOn)
	{
		// The toggle only requests a connect or disconnect; GameServicesEventHandler sets it to
		// the real Authenticated state when a service event fires.
		if (inIsOn)
		{
			GameServicesClass.Connect();
		}
		else
		{
			GameServicesClass.Disconnect();
		}
	}
	
	//============================================================================================================
	protected void FacebookEventHandler(object sender, EventArgs e)
	{
		// Reads the current connection rather than the event data, so any of the four subscribed
		// events leaves the toggle matching the real state.
		bool isOn = FacebookClass.Obj.Connected;
		
		// Only update the toggle if need be to avoid change event calls.
		if (_facebookToggle.IsOn != isOn)
		{
			_facebookToggle.IsOn = isOn;
		}
	}

	//============================================================================================================
	protected void GameServicesEventHandler(object sender, EventArgs e)
	{
		// Same approach as FacebookEventHandler, using Authenticated for whichever of the three
		// game services events fired.
		bool isOn = GameServicesClass.Authenticated;
		
		// Only update the toggle if need be to avoid change event calls.
		if (_gameSocialPlatformToggle.IsOn != isOn)
		{
			_gameSocialPlatformToggle.IsOn = isOn;
		}
	}
	
	//============================================================================================================
	public void ClearCacheTriggeredHandler()
	{
		// Only asks for confirmation; the clearing runs in ClearCacheTriggeredOkHandler, which is
		// passed as the OK callback.
		AlertManager.ShowAlertOkCancel(Loc.T("Clearing cache frees up space on your device. Files may redownload when needed. Your progress will remain saved on our servers.", "IDS_SETTINGS_CLEAR_CACHE_MESSAGE"), 
		                               Loc.T("Clear Cache?", "IDS_SETTINGS_CLEAR_CACHE_TITLE"), 
		                               AlertClass.Type.ALERT_WARNING, 
		                               ClearCacheTriggeredOkHandler);
	}

	//============================================================================================================
	public void ClearCacheTriggeredOkHandler()
	{
		// Runs only after the player confirms the alert from ClearCacheTriggeredHandler, then
		// reports success in a second alert.
		NORRATRACache.ClearAllFilesInNORRATRACache();
		AlertManager.ShowAlertOk(Loc.T("Your local cache for Zen Koi has been cleared.", "IDS_SETTINGS_CACHE_CLEARED_MESSAGE"), 
		                         Loc.T("Cache Cleared", "IDS_SETTINGS_CACHE_CLEARED_TITLE"), 
		                         AlertClass.Type.ALERT_SUCCESS);
	}
	
	//============================================================================================================
	public void WipeAccountDataTriggeredHandler()
	{
	}
	
	//============================================================================================================
	public void WipeAccountDataYesHandler()
	{
	}
	#endregion
}
