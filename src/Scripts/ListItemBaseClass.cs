/*
 * Base for list rows: it holds the row's data, initialises on first non-null data, refreshes the
 * view through RunTimeReset, and fades through a CanvasGroup. Initialise makes sure a CanvasGroup
 * exists, starts the row transparent and hooks the generic click handler.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using lib.utils;

public class ListItemBaseClass : EasyMonoBehaviour {
	protected const float FADEDELAY = 0.2f;
	
	[SerializeField] protected RewardsPanelClass _rewardsPanel;
	protected ListItemDataBaseClass _data;
	protected Button _button;

	private Tween _alphaTween;
	private bool _hasInit = false;

	#region Main Implementation
	public virtual void Initialise() {
		if (this.gameObject.GetComponent<CanvasGroup>() == null) {
			this.gameObject.AddComponent<CanvasGroup>();
		}
		alpha = 0;

		_button = GetComponent<Button>();
		if (_button != null) {
			// Removing before adding keeps a single listener if Initialise runs more than once.
			_button.onClick.RemoveListener (GameController.Obj.GenericButtonClickHandler);
			_button.onClick.AddListener (GameController.Obj.GenericButtonClickHandler);
		}

		_hasInit = true;
	}

	public virtual void RunTimeReset() {
	}
	#endregion

	#region Get Set
	public ListItemDataBaseClass Data {
		get{ return _data; }
		set{
			// The same reference causes no refresh, and null clears the data without a refresh.
			if(value == _data) {
				return;
			}
			_data = value;
			if(_data != null) {
				if(!_hasInit) {
					Initialise();
				}
				RunTimeReset();
			}
		}
	}

	/// <summary>
	/// Needs a Button on the object and Initialise to have run, since _button is only set there.
	/// </summary>
	public Button.ButtonClickedEvent ButtonEvent {
		get{ return _button.onClick; }
	}
	#endregion

	#region Show Hide Items
	public virtual void FadeIn() {
		FadeTo(1);
		GetComponent<CanvasGroup>().interactable = true;
	}

	public virtual void StopFading() {
		if(_alphaTween != null) {
			_alphaTween.Deactivate();
		}
	}

	protected void FadeTo(float inValue) {
		// One tween per row, reset and reused on later fades.
		if( _alphaTween == null ) {
			_alphaTween = new Tween (this, FADEDELAY, Common.Transitions.LINEAR, true);
		} else {
			_alphaTween.RunTimeReset(this, FADEDELAY, Common.Transitions.LINEAR);
		}
		_alphaTween.fadeTo(inValue);
		_alphaTween.Activate();
	}

	/// <summary>
	/// Leaves the row invisible and non-interactive, so FadeIn is needed after it is enabled again.
	/// </summary>
	protected virtual void OnDisable() {
		StopFading();
		alpha = 0;
		GetComponent<CanvasGroup>().interactable = false;
	}

	public override float alpha {
		get {
			return base.alpha;
		}
		set {
			base.alpha = value;
		}
	}
	#endregion
}
