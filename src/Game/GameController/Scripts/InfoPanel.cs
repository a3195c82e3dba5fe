/*
 * Animates a stack of notification panels held in a shared LinkedList, where each panel keeps its
 * own node and hands work on to its neighbours. Panels slide in from first to last and slide out
 * from last to first, and each one starts its neighbour 0.15 seconds into its own tween. A panel
 * waiting to fade in is faded in once the chain has minimised, and then minimises itself after a
 * delay. Tapping a panel fades it out and destroys it, after which the panels behind it move in
 * turn to close the gap. The static IsProcessing and IsCollapsing flags and the static events are
 * shared by every panel, so they describe the whole chain rather than one panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using lib.utils;
using lib.locale;
public class InfoPanelClass : EasyMonoBehaviour
{
	public enum TransitionState
	{
		Minimised = 0,
		Minimising,
		Extending,
		Extended,		
		FadingOut,
		FadingIn,
		WaitingToFadeIn,
	}
	
	public enum PanelState
	{
		Normal = 0,
		PendingRefresh,
		PendingRemoval,
	}
	
	/// <summary>
	/// Shared by all panels; most are raised with the panel as sender, but
	/// OnCompleteLastFadeOutEvent and IsProcessingChangedEvent are raised with a null sender.
	/// </summary>
	public static EventHandler OnInitialiseEvent;
	public static EventHandler CollapsingAfterFadeOutEvent;
	public static EventHandler OnStartExtendHandler;
	public static EventHandler OnCompleteCollapseEvent;
	public static EventHandler OnCompleteMinimiseEvent;
	public static EventHandler OnCompleteLastMinimiseEvent;
	public static EventHandler OnCompleteLastExtendEvent;
	public static EventHandler OnCompleteLastFadeOutEvent;
	public static EventHandler IsProcessingChangedEvent;
	
	private static bool _isProcessing = false;
	/// <summary>
	/// True while any panel in the chain is animating; the setter raises IsProcessingChangedEvent
	/// only on an actual change, so assigning the same value again is silent.
	/// </summary>
	public static bool IsProcessing
	{
		get{ return _isProcessing; }
		set
		{
			if (_isProcessing != value)
			{
				_isProcessing = value;
				if (IsProcessingChangedEvent != null) IsProcessingChangedEvent(null, null);				
			}
		}
	}
	
	/// <summary>
	/// Set when a fading-out panel still has an extended or extending panel behind it. While it is
	/// set, entering Extended or FadingIn does not re-enable buttons. It is cleared when the
	/// collapse chain ends.
	/// </summary>
	public static bool IsCollapsing = false;
	
	public const float HIDE_DELAY = 3.0f;
	public const float PANEL_WIDTH = 216.0f;
	public const float HIDE_X_POSITION = -226.8f;
	
	/// <summary>
	/// Seconds into a slide or collapse tween before the neighbouring panel is started, which gives
	/// the staggered cascade.
	/// </summary>
	const float DELAY_BETWEEN_PANELS = 0.15f; 
	
	/// <summary>
	/// The vertical slot size is PANEL_HEIGHT + INFO_PANELS_SEPARATION = 65; see GetPositionY.
	/// </summary>
	const float PANEL_HEIGHT = 72;
	const float INFO_PANELS_SEPARATION = -7;
	
	/// <summary>
	/// Overridden by subclasses and read by Initialise when it fills the UI.
	/// </summary>
	protected virtual Sprite PanelIconTexture { get { return null; } }
	protected virtual string PanelTitleText { get { return String.Empty; } }
	protected virtual string PanelDescriptionText { get { return String.Empty; } }
	protected virtual bool ShowGotoSymbol { get { return true; } }
	
	protected bool _needToRefresh = false;
	
	protected Image _panelIconImage;
	protected Text _panelTextTitle;
	protected Text _panelTextDescription;	
	protected Image _panelArrowImage;
	
	/// <summary>
	/// Must be set before any transition runs, because every neighbour lookup goes through this
	/// node and its List.
	/// </summary>
	public LinkedListNode<InfoPanelClass> ListNode { set {_listNode = value;} }
	private LinkedListNode<InfoPanelClass> _listNode;

	protected TransitionState _transitionState;
	/// <summary>
	/// Setting the state also updates the button. Extended and FadingIn enable it unless a collapse
	/// is under way, Minimised and Minimising disable it, and other states leave it as is.
	/// </summary>
	public TransitionState CurrentTransitionState
	{
		get { return _transitionState; }
		set
		{
			_transitionState = value;
			
			switch(_transitionState)
			{
				case TransitionState.Extended:
				case TransitionState.FadingIn:
					if (!IsCollapsing && !_buttonComponent.interactable)
					{
						TryUpdateInfoPanelInteractable(true);						
					}
					break;
				case TransitionState.Minimised:					
				case TransitionState.Minimising:
					if (_buttonComponent.interactable)
					{
						TryUpdateInfoPanelInteractable(false);
					}				
					break;				
			}
			
		}
	}
	
	/// <summary>
	/// Delay before a faded-in panel starts minimising; it defaults to HIDE_DELAY (3 s).
	/// </summary>
	private float _secondsToStartMinimiseAfterFadeIn = InfoPanelClass.HIDE_DELAY;
	public float SecondsToStartMinimiseAfterFadeIn
	{
		set { _secondsToStartMinimiseAfterFadeIn = value;}
	}
	
		
	/// <summary>
	/// PendingRefresh defers TryRefresh until minimising completes; PendingRemoval keeps the button
	/// disabled in TryUpdateInfoPanelInteractable.
	/// </summary>
	protected PanelState _panelState;
	public PanelState CurrentPanelState
	{
		get { return _panelState; }
		set { _panelState = value; }
	}
	
	#region -- InfoPanel Componentss -->		
	protected Button _buttonComponent;
	#endregion //
	
	
	#region -- InfoPanel tweens -->
	/// <summary>
	/// _tween slides on x, _collapsingTween moves on y and _alphaTween fades; each is replaced with
	/// a new Tween rather than reused.
	/// </summary>
	Tween _tween;
	Tween _collapsingTween;
	Tween _alphaTween;	
	#endregion //
	
	/// <summary>
	/// Needs an InfoPanelComponentLookupClass and a Button on the same GameObject. It fills the UI
	/// from the virtual icon and text properties and hooks the click handler, so subclasses must
	/// set their data before calling it.
	/// </summary>
	public virtual void Initialise()
	{	
		InfoPanelComponentLookupClass componentLookUp = gameObject.GetComponent<InfoPanelComponentLookupClass>();
		_panelTextTitle = 			componentLookUp.title;		
		_panelTextDescription = 	componentLookUp.description;
		_panelIconImage =			componentLookUp.Icon;	
		
		_panelArrowImage = componentLookUp.taskArrow;
		_panelTextTitle.text = 				PanelTitleText;
		_panelTextDescription.text =		PanelDescriptionText;		
		_panelIconImage.sprite = 			PanelIconTexture;		
		_panelArrowImage.SetAlpha(ShowGotoSymbol ? 1 : 0);
		
		_buttonComponent =	gameObject.GetComponent<Button>() as Button;		
		_buttonComponent.onClick.AddListener(TouchTriggeredHandler);
		
		if (OnInitialiseEvent != null) OnInitialiseEvent(this, null);
	}
	
	public virtual bool IsFishSpecific {get{ return false; }}
	
	
	
	/// <summary>
	/// Dispatches on the current state: a minimised panel slides in, an extended one slides out at
	/// once and a waiting one fades in. A panel that is mid-animation ignores the call.
	/// </summary>
	public void TryStartProcess(bool inFromFirstToLast = true)
	{
		switch(CurrentTransitionState)
		{
			case TransitionState.Minimised:			
				StartExtending();				
				break;
			case TransitionState.Extended:
				StartMinimisingAfter(0);
				break;		
			case TransitionState.WaitingToFadeIn:
				StartFadingIn();
				break;		
			default:
				break;
		}
		
	}
	
	/// <summary>
	/// Shared by the slide-in and slide-out tweens. It fires once, 0.15 s in, and then unhooks
	/// itself. Minimising hands over to the previous panel and extending to the next, which gives
	/// the last-to-first and first-to-last cascades.
	/// </summary>
	void TweenUpdateHandler(object sender, EventArgs e)
	{
		if( _tween.currentTime >= DELAY_BETWEEN_PANELS)
		{
			_tween.OnUpdate -= TweenUpdateHandler;
		
			if (_transitionState == TransitionState.Minimising && _listNode != _listNode.List.First)
			{
				_listNode.Previous.Value.TryStartProcess();
			}
			else if (_transitionState == TransitionState.Extending && _listNode != _listNode.List.Last)
			{
				_listNode.Next.Value.TryStartProcess();
			}
		}
	}
	
	
	/// <summary>
	/// Returns null without error for the last node. Any broken link is instead reported through
	/// GameClass.HandleError with a stack trace, and null is also returned.
	/// </summary>
	InfoPanelClass GetNextPanel()
	{
		string errorStr = null;
		string prefix = "["+GetType()+"]";
		
		if (_listNode == null)
		{
			errorStr = prefix+" GetNextPanel() listnode is null";
		}
		else if (_listNode.List == null )
		{
			errorStr = prefix+" GetNextPanel() _listNode.List is null";
		}
		else if (_listNode == _listNode.List.Last)
		{
			return null;
		}
		else if (_listNode.Next == null)
		{
			errorStr = prefix+" GetNextPanel() _listNode.Next is null. _listNode is not the last";
		}
		else if (_listNode.Next.Value == null) 
		{
			errorStr = prefix+" GetNextPanel() _listNode.Next.Value is null. _listNode.Next is not null";
		}
		else
		{
			return _listNode.Next.Value;
		}
		
		GameClass.HandleError(errorStr + ", " + StackTraceUtility.ExtractStackTrace(), true);		
		return null;
	}

	/// <summary>
	/// Starts from x = -150 at half alpha and slides to x = 0 over 0.5 s, at the y slot after the
	/// previous panel.
	/// </summary>
	void StartExtending()
	{
		CurrentTransitionState = TransitionState.Extending;							
		
		
		x = -150f;
		
		y = GetPositionY();
		alpha = 0.5f;
		
		_tween = new Tween(this, 0.5f, lib.utils.Common.Transitions.EASE_OUT_BACK, true);
		_tween.moveX(0);
		_tween.OnStart += OnStartExtendHandler;
		_tween.OnComplete += OnCompleteExtendHandler;
		_tween.OnUpdate += TweenUpdateHandler;
		
		// On an inactive object the tween is built but not activated, so none of its handlers run.
		if (gameObject.activeInHierarchy)
		{
			_tween.Activate();
		}
	}
	
	/// <summary>
	/// Completing an extend also starts the next panel if it is still minimised, in case the
	/// cascade in TweenUpdateHandler did not reach it. The last panel ends processing unless a
	/// collapse is still running.
	/// </summary>
	void OnCompleteExtendHandler(object sender, EventArgs e)
	{
		Common.OutputAppendText("InfoPanel ExtendComplete", Common.TextOutput.Web);
		CurrentTransitionState = TransitionState.Extended;
		InfoPanelClass nextPanel = GetNextPanel();
		
		if (nextPanel == null)
		{
			if(OnCompleteLastExtendEvent != null) OnCompleteLastExtendEvent(this, null);
			
			if (!IsCollapsing)
			{
				IsProcessing = false;
			}
		}
		else if (nextPanel.CurrentTransitionState == TransitionState.Minimised)
		{
			nextPanel.TryStartProcess();
		}
	}
	
	/// <summary>
	/// Slides out to HIDE_X_POSITION over 0.3 s after the given delay. Only an immediate minimise
	/// cascades to the previous panel; a delayed one, as after a fade-in, moves alone.
	/// </summary>
	void StartMinimisingAfter(float inDelayBeforeMinimise = 0)
	{
		_tween = new Tween(this, 0.3f, lib.utils.Common.Transitions.EASE_IN_BACK, true);
		_tween.delay = inDelayBeforeMinimise;
		_tween.moveX(HIDE_X_POSITION);
		_tween.OnStart += OnStartMinimiseHandler;
		
		if (inDelayBeforeMinimise == 0)
		{
			_tween.OnUpdate += TweenUpdateHandler;
		}
		_tween.OnComplete += OnCompleteMinimiseHandler;
		
		if (gameObject.activeInHierarchy)
		{
			_tween.Activate();
		}
	}
	
	/// <summary>
	/// The state changes when the tween starts, not when it is created, so during the delay the
	/// panel stays Extended and clickable.
	/// </summary>
	void OnStartMinimiseHandler(object sender, EventArgs e)
	{
		Common.OutputAppendText("InfoPanel MinimiseStart", Common.TextOutput.Web);
		CurrentTransitionState = TransitionState.Minimising;
		if (!IsProcessing)
		{
			IsProcessing = true;
		}
	}
	
	/// <summary>
	/// The minimise chain is finished when this is the first panel or the previous one is already
	/// minimised. Panels left WaitingToFadeIn at the tail are then resumed: the loop walks back
	/// from the last node over the contiguous run of waiting panels and starts the earliest. For
	/// example, states [Minimised, Waiting, Waiting] start the second node.
	/// </summary>
	protected virtual void OnCompleteMinimiseHandler(object sender, EventArgs e)
	{
		Common.OutputAppendText("InfoPanel MinimiseComplete", Common.TextOutput.Web);
		
		if (OnCompleteMinimiseEvent != null) OnCompleteMinimiseEvent(this, null);		
		
		CurrentTransitionState = TransitionState.Minimised;		
		
		// A refresh requested mid-minimise runs now that the panel is Minimised.
		if (_panelState == PanelState.PendingRefresh)
		{
			TryRefresh();			
		}
		
		if(_listNode == _listNode.List.First  || _listNode.Previous.Value.CurrentTransitionState == TransitionState.Minimised)
		{
			if (OnCompleteLastMinimiseEvent != null) OnCompleteLastMinimiseEvent(this, null);
			
			bool foundIncomplete = (_listNode.List.Last.Value.CurrentTransitionState == TransitionState.WaitingToFadeIn);
			
			if (foundIncomplete)
			{
				LinkedListNode<InfoPanelClass> node = _listNode.List.Last;
				while (node.Previous != null && node.Previous.Value.CurrentTransitionState == TransitionState.WaitingToFadeIn)
				{
					node = node.Previous;
				}				
				node.Value.TryStartProcess();
			}
			else
			{
				IsProcessing = false;
			}
		}
	}
	
	/// <summary>
	/// Setting FadingIn first may set alpha through TryUpdateInfoPanelInteractable; alpha is reset
	/// to 0 afterwards so the 1.5 s fade starts from transparent at y 0.
	/// </summary>
	void StartFadingIn()
	{
		CurrentTransitionState = TransitionState.FadingIn;						
		
		_buttonComponent.interactable = true;		
		
		x = 0;
		
		y = 0;
		
		alpha = 0;
		
		_alphaTween = new Tween(this, 1.5f, lib.utils.Common.Transitions.EASE_IN, true);
		_alphaTween.fadeTo(1);
		_alphaTween.OnComplete += OnCompleteFadeInHandler;
		
		if (gameObject.activeInHierarchy)
		{
			_alphaTween.Activate();
		}
	}
	
	/// <summary>
	/// After fading in, the panel counts as extended and minimises itself after
	/// SecondsToStartMinimiseAfterFadeIn.
	/// </summary>
	protected virtual void OnCompleteFadeInHandler(object sender, EventArgs e)
	{
		Common.OutputAppendText("InfoPanel FadeInComplete", Common.TextOutput.Web);
		CurrentTransitionState = TransitionState.Extended;		
		
		StartMinimisingAfter(_secondsToStartMinimiseAfterFadeIn);
	}
	
	/// <summary>
	/// Cancels any slide or fade, then fades to 0 over 0.3 s after inDelay. If the panel behind is
	/// extended or extending, IsCollapsing is set now so buttons stay disabled until the gap has
	/// closed.
	/// </summary>
	public void StartFadingOut(float inDelay = 0)
	{
		if (_tween != null)
		{
			_tween.Deactivate();
			_tween = null;
		}
		
		if (_alphaTween != null)
		{
			_alphaTween.Deactivate();
			_alphaTween = null;
		}
		
		_alphaTween = new Tween(this, 0.3f, lib.utils.Common.Transitions.EASE_OUT, true);
		_alphaTween.delay = inDelay;
		_alphaTween.fadeTo(0);
		_alphaTween.OnStart += OnStartFadeOutHandler;
		_alphaTween.OnComplete += OnCompleteFadeOutHandler;
		
		
		if (gameObject == null)
		{
			GameClass.HandleError(GetType().ToString()+" gameobject is null.", true);			
		}
		
		if (gameObject.activeInHierarchy)
		{
			_alphaTween.Activate();
		}
		
		InfoPanelClass nextPanelItem = GetNextPanel();
		
		if (nextPanelItem != null)
		{
			if (nextPanelItem.CurrentTransitionState == TransitionState.Extended || nextPanelItem.CurrentTransitionState == TransitionState.Extending)
			{
				IsCollapsing = true;
				
				if (CollapsingAfterFadeOutEvent != null) CollapsingAfterFadeOutEvent(this, null);
			}
		}
		
		
		if (!IsProcessing)
		{
			IsProcessing = true;
		}
	}
	
	/// <summary>
	/// The button is disabled only when the fade actually starts, after any delay.
	/// </summary>
	void OnStartFadeOutHandler(object sender, EventArgs e)
	{
		_buttonComponent.interactable = false;
		CurrentTransitionState = TransitionState.FadingOut;
	}
	
	/// <summary>
	/// The next panel is fetched before DestroyInfoPanel, because removing this node from the
	/// LinkedList clears its links. An extended or extending follower collapses into the gap, any
	/// other follower is passed to TryStartProcess, and with no follower processing ends.
	/// </summary>
	void OnCompleteFadeOutHandler(object sender, EventArgs e)
	{
		Common.OutputAppendText("InfoPanel FadeOutComplete", Common.TextOutput.Web);
		
		// A count of 1 means this is the only panel left in the list.
		if (_listNode.List.Count == 1 && OnCompleteLastFadeOutEvent != null)
		{
			OnCompleteLastFadeOutEvent(null, null);
		}
		
		InfoPanelClass nextPanelItem = GetNextPanel();

		DestroyInfoPanel();
		
		if (nextPanelItem != null)
		{
			if (nextPanelItem.CurrentTransitionState == TransitionState.Extended || nextPanelItem.CurrentTransitionState == TransitionState.Extending)
			{			
				nextPanelItem.StartCollapsing();
			}
			else
			{
				nextPanelItem.TryStartProcess();
			}
		}
		else
		{
			IsProcessing = false;
		}
	}
	
	/// <summary>
	/// Moves to the y slot after the previous panel over 0.3 s, restarting any collapse that is
	/// already running.
	/// </summary>
	public void StartCollapsing()
	{
		Common.OutputAppendText("InfoPanel CollapsePanel", Common.TextOutput.Web);
		
		if (_collapsingTween != null)
		{
			_collapsingTween.Deactivate();
			_collapsingTween = null;
		}
		
		_collapsingTween = new Tween(this, 0.3f, lib.utils.Common.Transitions.EASE_OUT_BACK, true);
		_collapsingTween.moveY(GetPositionY());
		_collapsingTween.OnUpdate += CollapseTweenUpdateHandler;
		_collapsingTween.OnComplete += OnCompleteCollapseHandler;
		
		if (gameObject.activeInHierarchy)
		{		
			_collapsingTween.Activate();
		}
	}
	
	/// <summary>
	/// At 0.15 s into the collapse, starts the follower's collapse if it is extended or extending,
	/// so the stack moves in a staggered wave.
	/// </summary>
	void CollapseTweenUpdateHandler(object sender, EventArgs e)
	{
		if( _collapsingTween.currentTime >= DELAY_BETWEEN_PANELS)
		{
			_collapsingTween.OnUpdate -= CollapseTweenUpdateHandler;
		
			InfoPanelClass nextPanelItem = GetNextPanel();
		
			if (nextPanelItem != null)
			{
				if (nextPanelItem.CurrentTransitionState == TransitionState.Extended || nextPanelItem.CurrentTransitionState == TransitionState.Extending )
				{
					nextPanelItem.StartCollapsing();
				}
			}
		}
	}
	
	/// <summary>
	/// The collapse wave ends at the first follower that is not extended or extending: that
	/// follower gets TryStartProcess and the flags are cleared. If the follower is still extended,
	/// its own collapse finishes the chain instead.
	/// </summary>
	void OnCompleteCollapseHandler(object sender, EventArgs e)
	{
		Common.OutputAppendText("InfoPanel CollapseComplete", Common.TextOutput.Web);
		InfoPanelClass nextPanelItem = GetNextPanel();
		
		
		if (nextPanelItem == null)
		{
			if (OnCompleteCollapseEvent != null) OnCompleteCollapseEvent(this, null);
			IsProcessing = false;
			IsCollapsing = false;
		}
		else if (nextPanelItem.CurrentTransitionState != TransitionState.Extended && nextPanelItem.CurrentTransitionState != TransitionState.Extending )
		{
			if (OnCompleteCollapseEvent != null) OnCompleteCollapseEvent(this, null);
			nextPanelItem.TryStartProcess();
			IsCollapsing = false;
		}
	}
	
	/// <summary>
	/// Detaches the panel, removes it from the shared list and then destroys it; _listNode keeps
	/// pointing at the removed node.
	/// </summary>
	protected void DestroyInfoPanel()
	{
		transform.SetParent(null);
		
		
		_listNode.List.Remove(this);
		
		Destroy(gameObject);
	}
	
		
	/// <summary>
	/// A tap counts only when the panel is extended, or more than halfway through a fade-in; any
	/// other tap is ignored.
	/// </summary>
	protected void TouchTriggeredHandler()
	{
		if (CurrentTransitionState == TransitionState.Extended || (CurrentTransitionState == TransitionState.FadingIn && _alphaTween != null && _alphaTween.progress > 0.5f) )
		{
		if (!IsProcessing)
		{
		    IsProcessing = true;
		}
		
		TriggerInfoPanel();
	}
	}
	
	protected virtual void TriggerInfoPanel()
	{
		StartFadingOut();
	}	
	
	/// <summary>
	/// The slot step is 72 + (-7) = 65. The previous panel's y is rounded to a whole number of
	/// steps and one step is added: a previous y of 65 gives round(1) + 1 = 2, so 130. The first
	/// node gets 0.
	/// </summary>
	public float GetPositionY()
	{
		if (_listNode.Previous == null)
		{
			return 0;
		}
		
		float newYPos = (PANEL_HEIGHT + INFO_PANELS_SEPARATION);
		
		return (Mathf.Round(_listNode.Previous.Value.y/newYPos)+1) * newYPos;
	}
	
	/// <summary>
	/// A minimised panel is removed from the list and OnInitialiseEvent is raised with it as
	/// sender. A minimising panel is marked PendingRefresh and refreshed when it completes. Every
	/// other state ignores the call.
	/// </summary>
	public void TryRefresh()
	{
		switch(CurrentTransitionState)
		{
			case TransitionState.Minimised:
				_listNode.List.Remove(this);
				
				if (OnInitialiseEvent != null) OnInitialiseEvent(this, null);
				
				break;
			case TransitionState.Minimising:
				_panelState = PanelState.PendingRefresh;
				break;
			case TransitionState.Extending:			
			case TransitionState.Extended:			
			case TransitionState.FadingOut:			
			case TransitionState.FadingIn:				
			case TransitionState.WaitingToFadeIn:
				break;
			default:
				break;
		}		
	}
	
	/// <summary>
	/// Stops every tween and parks the panel at HIDE_X_POSITION, y 0, alpha 0. A panel caught
	/// fading in becomes WaitingToFadeIn so that TryStartProcess can fade it in again; any other
	/// becomes Minimised. A panel already waiting is left untouched.
	/// </summary>
	public virtual void ResetPanel()
	{
		if (CurrentTransitionState != TransitionState.WaitingToFadeIn)
		{
			if (_tween != null)
			{
				_tween.Deactivate();
				_tween = null;
			}
			
			if (_collapsingTween != null)
			{
				_collapsingTween.Deactivate();
				_collapsingTween = null;
			}
			
			if (_alphaTween != null)
			{
				_alphaTween.Deactivate();
				_alphaTween = null;
			}
			
			x = HIDE_X_POSITION;
			y = 0;			
			alpha = 0;
			
			CurrentTransitionState = (CurrentTransitionState == TransitionState.FadingIn) ? TransitionState.WaitingToFadeIn : TransitionState.Minimised;			
		}
	}
	
	
	#region -- Transfer Properties -->
	public override float alpha
	{
		get{ return base.alpha; }
		set
		{
			base.alpha = value;
		}
	}
	
	public override float x
	{
		get{ return base.x; }
		set
		{
			base.x = value;
		}	
	}
	#endregion //
	
	#region -- Button Props -->
	/// <summary>
	/// PendingRemoval forces the button off. An active, extended panel fades to alpha 1 or 0.5 over
	/// 0.1 s, replacing any alpha tween; otherwise alpha is set at once.
	/// </summary>
	public void TryUpdateInfoPanelInteractable(bool inInteractable)
	{
		bool enabled = (_panelState == PanelState.PendingRemoval) ? false : inInteractable;
		_buttonComponent.interactable = enabled;
		if (gameObject.activeInHierarchy && CurrentTransitionState == TransitionState.Extended)
		{
			if (_alphaTween != null)
			{
				_alphaTween.Deactivate();
				_alphaTween = null;
			}
			_alphaTween = new Tween(this, 0.1f, lib.utils.Common.Transitions.LINEAR, true);
			_alphaTween.fadeTo(enabled ? 1f : 0.5f);
			_alphaTween.Activate();
		}
		else
		{
			alpha = enabled ? 1 : 0.5f;
		}
	}
	#endregion //
}
