/*
 * Implements an on/off button whose look comes entirely from its Animator. Pointer down fires
 * Click, and pointer up fires Release, flips the value, plays the toggle sound and notifies
 * OnValueChangedByUser. Setting IsOn from code changes the value and fires the On or Off trigger,
 * but never calls that listener. OnEnable resyncs the animation with the stored value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent( typeof ( Animator ) )]
public class CustomToggleButton : Selectable
{
	/// <summary>
	/// The trigger hashes must match the parameter names in the Animator controller used with this
	/// button.
	/// </summary>
	private static readonly int ON_TRIGGER = Animator.StringToHash ( "On" ) ;
	private static readonly int OFF_TRIGGER = Animator.StringToHash ( "Off" ) ;
	private static readonly int CLICK_TRIGGER = Animator.StringToHash ( "Click" ) ;
	private static readonly int RELEASE_TRIGGER = Animator.StringToHash ( "Release" ) ;

	/// <summary>
	/// These state hashes are compared against the current state's shortNameHash on layer 0, so the
	/// controller's state names must match them.
	/// </summary>
	private static readonly int TOGGLE_ON_STATE = Animator.StringToHash ( "GenericToggleOn" ) ;
	private static readonly int TOGGLE_OFF_STATE = Animator.StringToHash ( "GenericToggleOff" ) ;
	private static readonly int TOGGLE_ONPRESSED_STATE = Animator.StringToHash ( "GenericToggleOnPressed" ) ;
	private static readonly int TOGGLE_OFFPRESSED_STATE = Animator.StringToHash ( "GenericToggleOffPressed" ) ;

	private Animator _animator ;

	private bool _isOn ;
	private bool _wasPointerDown ;

	private Toggle.ToggleEvent _onValueChangedByUser = new Toggle.ToggleEvent () ;

	protected override void Awake()
	{
		_animator = GetComponent<Animator>() ;
	}

	/// <summary>
	/// Sets a trigger only when the current state is not already the matching toggle state, and
	/// does nothing while the Animator is inactive. OnEnable calls it again, so a value set while
	/// inactive is shown later.
	/// </summary>
	private void UpdateAnimState ()
	{
		if ( _animator.isActiveAndEnabled )
		{
			AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo ( 0 ) ;
			if ( _isOn && state.shortNameHash != TOGGLE_ON_STATE )
			{
				_animator.SetTrigger ( ON_TRIGGER ) ;
			}
			else if ( !_isOn && state.shortNameHash != TOGGLE_OFF_STATE )
			{
				_animator.SetTrigger ( OFF_TRIGGER ) ;
			}
		}
	}

	public override void OnPointerDown ( PointerEventData eventData )
	{
		// Presses that arrive while a pressed animation is still playing are dropped.
		// _wasPointerDown is then left unset, so the matching pointer-up is ignored as well.
		if ( !IsInteractable () ) return ;
		AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo ( 0 ) ;
		if ( state.shortNameHash == TOGGLE_ONPRESSED_STATE ||
			state.shortNameHash == TOGGLE_OFFPRESSED_STATE ) return ;

		base.OnPointerDown ( eventData ) ;
		_wasPointerDown = true ;

		_animator.SetTrigger ( CLICK_TRIGGER ) ;
	}

	public override void OnPointerUp ( PointerEventData eventData )
	{
		if ( !_wasPointerDown )
		{
			return ;
		}

		base.OnPointerUp ( eventData ) ;

		_wasPointerDown = false ;
		_animator.SetTrigger ( RELEASE_TRIGGER ) ;

		AudioClass.PlayAudioGroup ( "toggle" ) ;

		// The value is flipped through the field rather than IsOn, so UpdateAnimState is not
		// called here; the Release trigger drives the animation instead.
		_isOn = !_isOn ;

		// NOTE for UI : this path never happens when programmatic IsOn - only via UI user interacting
		_onValueChangedByUser.Invoke ( _isOn ) ;
	} // OnPointerUp

	public bool IsOn
	{
		get { return _isOn ; }
		set
		{
			// Assigning the same value is a no-op and fires no animation trigger.
			if ( _isOn != value )
			{
				_isOn = value ;
				UpdateAnimState () ;
			}
		}
	}

	public Toggle.ToggleEvent OnValueChangedByUser => _onValueChangedByUser ;

	private void OnEnable()
	{
		base.OnEnable() ;

		UpdateAnimState() ;
	} // OnEnable
} // CustomToggleButton
