/*
 * The base for every navigator screen. SetActive toggles the GameObject and runs Initialise once,
 * on the first activation. Initialise wires the back button and the header widgets and sets the
 * header text from _headerTitle. Position reads and writes the horizontal offset in panel widths,
 * which is how the navigator slides screens.
 */
using UnityEngine;
using UnityEngine.UI;
using lib.locale;
using lib.utils;

public class ScreenPanelBaseClass : MonoBehaviour
{
	public delegate void OnScreenInitialise(ScreenPanelBaseClass inScreen);
	public OnScreenInitialise OnInitialise;
	
	/// <summary>
	/// Receives _headerTitle during Initialise.
	/// </summary>
	[SerializeField]
	protected Text _headerProperties   = default(Text);
	
	[SerializeField]
	protected RipplingButtonClass _backButton = default(RipplingButtonClass);
	[SerializeField]
	protected HeaderDragonPointsClass _dragonPointsBox = default(HeaderDragonPointsClass);
	[SerializeField]
	protected HeaderPremiumCurrencyClass _pearlBox = default(HeaderPremiumCurrencyClass);
	
	private bool _hasInit;
	private RectTransform _rectTransform;

	protected string _headerTitle = string.Empty;

	public virtual void SetActive(bool inActive)
	{
		Common.OutputAppendText("ScreenPanelBaseClass.cs::SetActive(" + inActive + "):Start");
		gameObject.SetActive(inActive);
		
		// Initialisation is lazy and runs only on the first activation. Subclasses set
		// _headerTitle before calling base.Initialise, so the header shows it.
		if(inActive && !_hasInit)
		{
			Initialise();
		}
		Common.OutputAppendText("ScreenPanelBaseClass.cs::SetActive(" + inActive + "):End");
	}

	protected virtual void Initialise()
	{
		Common.OutputAppendText("ScreenPanelBaseClass.cs::Initialise:Start");
		_rectTransform = gameObject.GetComponent<RectTransform>();
		
		if(_backButton != null)
		{
			// The back action runs when the ripple finishes. The click separately reaches the
			// generic button handler.
			_backButton.RippleEndEvent = BackButtonTriggeredHandler;
			_backButton.IsSquare = true;
			_backButton.onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
		}

		if(_pearlBox != null)
		{
			_pearlBox.Initialise();
		}

		if(_dragonPointsBox != null)
		{
			_dragonPointsBox.Initialise();
		}

		if(_headerProperties != null)
		{
			_headerProperties.text = _headerTitle;
		}

		// Observers run after all widgets are set up but before _hasInit is set.
		if(OnInitialise != null)
		{
			OnInitialise(this);
		}
		
		// Set last: if Initialise throws, the flag stays false and the next activation tries
		// again.
		_hasInit = true;
		Common.OutputAppendText("ScreenPanelBaseClass.cs::Initialise:End");
	}

	public HeaderPremiumCurrencyClass PearlBox
	{
		get { return _pearlBox; }
	}

	public virtual void BackButtonTriggeredHandler()
	{
		// By default, back returns to the previous screen in the navigator stack.
		GameController.Obj.screenNavigator.Pop();
	}

	public float Position
	{
		get
		{
			if(_rectTransform == null)
			{
				_rectTransform = gameObject.GetComponent<RectTransform>();
			}
			// The x offset divided by width: an 800-wide panel at x = -800 gives -1.
			return _rectTransform.anchoredPosition3D.x / _rectTransform.rect.width;
		}
		set
		{
			if(_rectTransform == null)
			{
				_rectTransform = gameObject.GetComponent<RectTransform>();
			}
			// Only x is kept, so y and z are reset to 0. Setting 1 moves the panel one width to
			// the right.
			_rectTransform.anchoredPosition3D = Vector3.right * value * _rectTransform.rect.width;
		}
	}
}
