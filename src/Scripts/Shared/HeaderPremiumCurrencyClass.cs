/*
 * Header widget showing the premium currency count, with either a plus button (online) or a wifi
 * status icon (otherwise). Connection and currency state are static, so the server subscriptions
 * made by the first Initialise serve every instance. The handlers only update those static fields,
 * and each instance's Update copies them into its own label, button and icon. A change from Off to
 * Refreshing is held for 1.2 seconds by a coroutine before the state is re-evaluated.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class HeaderPremiumCurrencyClass : EasyMonoBehaviour 
{
	[SerializeField]
	private Text _label;

    [SerializeField] private Image _icon;
    public Image Pearl { get { return _icon; } }

    [SerializeField]
    private Image _plusButton;

    private static bool _online = true;				// Whether we currently have a connection and offline play is not active
	
	private static ServerInterfaceClass.Communications _state;
	
	private HeaderWifiIconClass _wifiIcon;								// Will require updating
	private static int _premiumCurrencyCached = -1;	// The global precious.
	/// <summary>
	/// Starts at -1, so the first Update after the cache is filled writes the label. Later Updates
	/// write only when the cached value changes.
	/// </summary>
	private int _premiumCurrency = -1;						// What we are currently showing.
	
	private static Coroutine _delayedStatusUpdateCoroutine;
	
	// Use this for initialization
	public void Initialise()
	{	
		// Bind to server events only once
		if(_state == ServerInterfaceClass.Communications.Dead)
		{
			// Setting the state away from Dead marks the handlers as attached, so later Initialise
			// calls skip this block.
			_state = ServerInterfaceClass.Communications.On;
			GameClass.Obj.ServerPhp.ChangeEvent += ConnectionStateChangeHandler;
			GameClass.Obj.GameData.EVENT_PREMIUM_CURRENCY_UPDATE += PremiumCurrencyUpdateHandler;
			GameClass.Obj.GameData.EVENT_DATA_LOADED += PremiumCurrencyUpdateHandler;
		}
		PremiumCurrencyUpdateHandler(this, null);
		
		// Hack to add button listener at runtime...
		Button button = gameObject.GetComponent<Button>();
		// A click opens the get-pearls popup through Triggered.
		button.onClick.AddListener(Triggered);
	}
	
	
	private static void PremiumCurrencyUpdateHandler(object sender, System.EventArgs e)
	{
		_premiumCurrencyCached = GameClass.Obj.GameData.PremiumCurrency;
	}
	
	private static void ConnectionStateChangeHandler(object sender, System.EventArgs e)
	{
		// Wait for delayed refresh!
		if(_delayedStatusUpdateCoroutine != null)
		{
			return;
		}
		
		// While online, a refresh with internet reachable leaves the shown state as On, so the
		// icon does not flicker.
		if(_state == ServerInterfaceClass.Communications.On 
			&& GameClass.Obj.ServerPhp.ConnectionState == ServerInterfaceClass.Communications.Refreshing
			&& GameClass.Obj.InternetReachable)
		{
		}
		else if(_state == ServerInterfaceClass.Communications.Off 
			&& GameClass.Obj.ServerPhp.ConnectionState == ServerInterfaceClass.Communications.Refreshing)
		{
			// Coming back from Off, the refresh is shown at once, and the final state is decided
			// after the delay.
			_state = ServerInterfaceClass.Communications.Refreshing;
			// The handler is static, so the coroutine runs on GameController.
			_delayedStatusUpdateCoroutine = GameController.Obj.StartCoroutine(DelayedStatusUpdateHandler());
		}
		else if(_state != GameClass.Obj.ServerPhp.ConnectionState)
		{
			// A refresh with no internet reachable is shown as Off.
			_state = GameClass.Obj.ServerPhp.ConnectionState;
			if(_state == ServerInterfaceClass.Communications.Refreshing && !GameClass.Obj.InternetReachable)
				_state = ServerInterfaceClass.Communications.Off;

			if(_online && _state == ServerInterfaceClass.Communications.Off)
				_online = false;
			else if(!_online && _state == ServerInterfaceClass.Communications.On)
				_online = true;
		}
	}

	private static IEnumerator DelayedStatusUpdateHandler()
	{
		// Wait for spinner to stop moving
		yield return new WaitForSeconds(1.2f);
		
		// Force refresh.
		_delayedStatusUpdateCoroutine = null;
		// The handle is cleared before this call, so the re-evaluation is not skipped by the
		// pending-delay check.
		ConnectionStateChangeHandler(null, null);
	}
	
	public void Triggered()
	{
		PopupManagerClass.Obj.GetPopup(typeof(PopupGetPearlsClass)).Show(0.401f);
	}

    public void Update()
    {
        // The child wifi icon is found and initialised on the first Update and starts hidden.
        if (_wifiIcon == null)
        {
            _wifiIcon = GetComponentInChildren<HeaderWifiIconClass>();
            _wifiIcon.Initialise();
            _wifiIcon.gameObject.SetActive(false);                          // start wifi icon off
        }
        if (_premiumCurrency != _premiumCurrencyCached)
        {
            _premiumCurrency = _premiumCurrencyCached;
            _label.text = _premiumCurrencyCached.ToString();
        }

        // The plus button is shown only when On, and the wifi icon only in every other state.
        bool isOnline = _state == ServerInterfaceClass.Communications.On;


        // @NOTE: Hiding and showing the header pearls counter to de/activate the _wifiIcon


        bool modeHeaderPearl = _plusButton.gameObject.activeSelf;
        if (modeHeaderPearl != isOnline)
        {
            _plusButton.gameObject.SetActive(isOnline);
        }
        // When the icon's visibility equals isOnline it is wrong, so it is flipped.
        if (_wifiIcon.gameObject.activeSelf == isOnline)
        {
            _wifiIcon.gameObject.SetActive(!isOnline);
        }
        if (_wifiIcon.State != _state)
        {
            _wifiIcon.State = _state;
        }
    }
}
