/*
 * Keeps a stack of screen panels, shows only the top one, and slides between screens. Initialise
 * collects the immediate child panels whose names start with "Screen_" into a static lookup and
 * hides them. Push and Pop either swap screens at once or start a slide. Update then moves the
 * slide forward each frame on an eased curve over TransitionDuration. CompleteTransition snaps
 * both panels to their end positions, hides the outgoing one, enables input again and raises
 * TransitionComplete. The lookup and stack are static, so every navigator shares them, and
 * Initialise must run before PushImmediate, Push, Pop or activeScreen are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using lib.locale;
using lib.utils;

public class ScreenNavigator : MonoBehaviour
{
	public delegate void OnNavigatorInitialise();
	/// <summary>
	/// Invoked at the end of Initialise, after all screens are registered and the stack is empty.
	/// </summary>
	public OnNavigatorInitialise OnInitialise;

	public enum Direction { None, In, Out };

	/// <summary>
	/// Raised by every CompleteTransition call. ResetStackToScreen and immediate pushes or pops
	/// call it twice, so they raise it twice.
	/// </summary>
	public EventHandler TransitionComplete;

    /// <summary>
    /// Set only while a slide runs. CompleteTransition clears it, and a non-null _transitionToPanel
    /// makes an animated push do nothing.
    /// </summary>
    ScreenPanelBaseClass _transitionFromPanel;
	ScreenPanelBaseClass _transitionToPanel;
	
	/// <summary>
	/// Keys are child names without the "Screen_" prefix, so a child named "Screen_News" is found
	/// under "News".
	/// </summary>
	static Dictionary<string, ScreenPanelBaseClass> _screenLookup;
	/// <summary>
	/// The last element is the screen on display. The element below it is what Pop returns to.
	/// </summary>
	static List<ScreenPanelBaseClass> _screenStack;
	
	/// <summary>
	/// Positions are in panel widths. The outgoing panel starts at 0 and the incoming one ends at
	/// 0, and Transition sets the other two ends.
	/// </summary>
	const float _fromStart = 0.0f;
	float _fromEnd = 0.0f;
	
	float _toStart = 0.0f;
	const float _toEnd = 0.0f;
	
	float _elapsedTime = 0.0f;
	public const float TransitionDuration = 0.4f;
	
	Direction _transitionDirection = Direction.None;

    #region Public Methods

	public void Initialise()
	{
		Common.OutputAppendText("ScreenNavigator.cs::Initialise():Start");
		_screenLookup = new Dictionary<string, ScreenPanelBaseClass>();
		
		// The true argument includes inactive children. Two children with the same suffix make
		// Dictionary.Add throw.
		foreach(ScreenPanelBaseClass screen in this.GetComponentsInImmediateChildren<ScreenPanelBaseClass>(true))
		{
			if(screen.name.StartsWith("Screen_"))
			{
				_screenLookup.Add(screen.name.Substring("Screen_".Length), screen);
				screen.SetActive(false);
			}
		}
		
		_screenStack = new List<ScreenPanelBaseClass>();

		if(OnInitialise != null)
		{
			OnInitialise();
		}
		Common.OutputAppendText("ScreenNavigator.cs::Initialise():End");
	}

	public ScreenPanelBaseClass GetScreenReferenceByName(string inScreenName)
	{
		if(_screenLookup == null)
		{
			Initialise();
		}
		
		ScreenPanelBaseClass retScreen = null;
		if(! _screenLookup.TryGetValue(inScreenName, out retScreen))
		{
			throw new System.Exception("ResetStackToScreen() Invalid Screen name");
		}
		
		return retScreen;
	}
	
	public ScreenPanelBaseClass activeScreen
	{
		// Throws if the stack is empty, for example before any screen was pushed.
		get { return _screenStack[_screenStack.Count - 1]; }
	}
	
	public bool CheckPreviousScreenType(Type inType)
	{
		if(_screenStack.Count > 1)
		{
			// An exact type comparison, so a subclass of inType does not match.
			return(_screenStack[_screenStack.Count - 2].GetType() == inType);
		}
		
		return(false);
	}

	public void ResetStackToScreen(string inScreenName)
	{
		if(_screenLookup == null)
		{
			Initialise();
		}

		ScreenPanelBaseClass startingScreen = null;
		if(! _screenLookup.TryGetValue(inScreenName, out startingScreen))
		{
			throw new System.Exception("ResetStackToScreen() Invalid Screen name");
		}
		
		ResetStackToScreen(startingScreen);
	}

	public void ResetStackToScreen(ScreenPanelBaseClass startingScreen)
	{
		Common.OutputAppendText("ScreenNavigator.cs::ResetStackToScreen():Start");
		// Finishes any running slide first, so its outgoing panel is hidden before the stack is
		// cleared.
		CompleteTransition();
		
		foreach(ScreenPanelBaseClass screen in _screenStack)
		{
			screen.SetActive(false);
		}
		
		_screenStack.Clear();
		_screenStack.Add(startingScreen);
		
		// Position 0 places the screen fully on display.
		startingScreen.Position = _fromStart;
		startingScreen.SetActive(true);
		// Both transition panels are null here, so this only resets the direction, enables input
		// and raises TransitionComplete.
		CompleteTransition();
		Common.OutputAppendText("ScreenNavigator.cs::ResetStackToScreen():End");
	}

	public void PushImmediate(string inScreenName)
	{
		ScreenPanelBaseClass newScreen = null;
		// Unlike the by-name reset, this does not initialise lazily, so the lookup must already
		// exist.
		if(! _screenLookup.TryGetValue(inScreenName, out newScreen))
		{
			throw new System.Exception("Push() Invalid Screen name");
		}
		
		Push(newScreen, true);
	}
	
	public void Push(string inScreenName)
	{
		// Log screen view
		GameController.Obj.Analytics.LogScreen(inScreenName);		

		ScreenPanelBaseClass newScreen = null;
		if(! _screenLookup.TryGetValue(inScreenName, out newScreen))
		{
			throw new System.Exception("Push() Invalid Screen name");
		}
		
		Push(newScreen, false);
	}

	private void Push(ScreenPanelBaseClass inScreen, bool isImmediate)
	{
		Common.OutputAppendText("ScreenNavigator.cs::Push():Start");
		// Check to see if this is the first screen in the stack
		//	If this is NOT the first screen, then do a slide transition (default)
		//		otherwise, the assumption is that we need to treat this is a fresh stack so we reset the stack
		if(_screenStack.Count == 0)
		{
			// A push onto an empty stack starts a fresh stack with no slide.
			ResetStackToScreen(inScreen);
		}
		else if(isImmediate)
    	{
			CompleteTransition();
    		_screenStack.Add(inScreen);
    		inScreen.Position = _fromStart;
    		inScreen.SetActive(true);

    		// The screen that was on top is hidden at once, with no slide.
    		_screenStack[_screenStack.Count - 2].SetActive(false);
			CompleteTransition();
    	}
    	else if(_transitionToPanel == null)
		{
    		// Direction.In: the current top slides out to -1, to the left, while the new screen
    		// enters from +1.
    		Transition(_screenStack[_screenStack.Count - 1], inScreen, Direction.In);
    		_screenStack.Add(inScreen);
		}
		
		Common.OutputAppendText("ScreenNavigator.cs::Push():End");
	}

	public void Pop(bool isImmediate = false)
	{
		Common.OutputAppendText("ScreenNavigator.cs::Pop():Start");
		// The last remaining screen is never popped.
		if(_screenStack.Count < 2)
		{
			return;
		}
		
		if(isImmediate == true)
		{
			CompleteTransition();
			_screenStack[_screenStack.Count - 1].SetActive(false);
			
			_screenStack.RemoveAt(_screenStack.Count - 1);
			
			_screenStack[_screenStack.Count - 1].Position = _fromStart;
			_screenStack[_screenStack.Count - 1].SetActive(true);
			CompleteTransition();
		}
		else
		{
			// Direction.Out: the top slides to +1 while the screen beneath enters from -1. It
			// leaves the stack at once, but stays visible until CompleteTransition hides it.
			Transition(_screenStack[_screenStack.Count - 1], _screenStack[_screenStack.Count - 2], Direction.Out);
			_screenStack.RemoveAt(_screenStack.Count - 1);
		}
		
		Common.OutputAppendText("ScreenNavigator.cs::Pop():End");
	}
	
	public bool CanPopToPond
	{
		get	
		{
			if (_screenStack.Count >= 2)
			{
				// Uses "is", so subclasses of ScreenPondClass also count.
				return (_screenStack [_screenStack.Count - 2]) is ScreenPondClass;
			}
			
			return false;
		}
	}
	
	public void RewriteStack(params string[] list)
	{
		// Only the list changes; no screen is shown, hidden or moved. An unknown name throws
		// midway and leaves the stack partly rebuilt.
		_screenStack.Clear();
		for (int i = 0; i < list.Length; i++)
		{
			ScreenPanelBaseClass panel = GetScreenReferenceByName(list[i]);
			if (panel != null)
			{
				_screenStack.Add(panel);
			}
		}
	}

	private void Transition(ScreenPanelBaseClass inFrom, ScreenPanelBaseClass inTo, Direction inDirection)
	{
		if(IsInTransition)
		{
			// A slide already running is snapped to its end before the new one starts.
			CompleteTransition();
		}

        // Input is blocked for the slide's length. CompleteTransition turns it back on.
        GameController.Obj.DisableInput(TransitionDuration);

		_transitionFromPanel = inFrom;
		_transitionToPanel = inTo;
		
		if(inDirection == Direction.In)
		{
			// Going in, the outgoing panel ends one width to the left and the incoming one starts
			// one width to the right.
			_fromEnd	= -1.0f;
			_toStart	= 1.0f;
		}
		else if(inDirection == Direction.Out)
		{
			_fromEnd	= 1.0f;
			_toStart	= -1.0f;
		}
		else
		{
			throw new System.Exception("Screen Navigation Transition direction must be either 'In' or 'Out'.");
		}

		_transitionFromPanel.Position = _fromStart;
		_transitionToPanel.Position = _toStart;
		_elapsedTime = 0.0f;
		
		// Reactivates an outgoing panel that was hidden, such as the screen below the top during a
		// Pop.
		if(! _transitionFromPanel.isActiveAndEnabled)
		{
			_transitionFromPanel.SetActive(true);
		}
		_transitionToPanel.SetActive(true);
		
		// Set last: once the direction is not None, Update starts animating.
		_transitionDirection = inDirection;
	}

    #endregion Public Methods

    #region Mono Methods

	// Update is called once per frame
	void Update ()
	{
		if(IsInTransition)
		{
			// Cap the time here to avoid massive time jumps. For more info, see http://forum.unity3d.com/threads/133491
			_elapsedTime += Mathf.Min(Time.deltaTime, 0.05f);
			// Each frame adds at most 0.05 s, so a slide takes at least 8 frames (0.4 / 0.05) even
			// after a long stall.
			float lerp = _elapsedTime / TransitionDuration;

			if(lerp < 1.0f)
			{
				// Apply a 'smooth step' hermite interpolation that eases in, and then eases out again
				lerp = lerp * lerp * lerp * (lerp * (6.0f * lerp - 15.0f) + 10.0f);

				// Progress is eased by 6t^5 - 15t^4 + 10t^3. For example, t = 0.25 gives about
				// 0.104 and t = 0.5 gives 0.5, so motion is slow at both ends.
				_transitionFromPanel.Position = Mathf.Lerp(_fromStart, _fromEnd, lerp);
				_transitionToPanel.Position = Mathf.Lerp(_toStart, _toEnd, lerp);
			}
			else
			{
				// Once elapsed time reaches 0.4 s, the panels are snapped exactly to their end
				// positions.
				CompleteTransition();
			}
		}
	}

    #endregion Mono Methods

	public bool IsInTransition
	{
		get { return _transitionDirection != Direction.None; }
	}
	
	private void CompleteTransition()
	{
		if(_transitionToPanel != null)
		{
			_transitionToPanel.Position = _toEnd;
			_transitionToPanel = null;
		}
		
		if(_transitionFromPanel != null)
		{
			// The outgoing panel is moved fully off display and then hidden.
			_transitionFromPanel.Position = _fromEnd;
			_transitionFromPanel.SetActive(false);
			_transitionFromPanel = null;
		}

		_transitionDirection = Direction.None;

		// Called even when no slide was running, as in immediate pushes and pops.
		GameController.Obj.EnableInput();

		if(TransitionComplete != null)
		{
			TransitionComplete(this, EventArgs.Empty);
		}
	}

	public void ShowNoInternetReachabilityAlert(UnityEngine.Events.UnityAction inCallback = null)
	{
		string messageText = Loc.T("Cannot connect to game server. Please check your internet connection and retry.", "IDS_GAMESTART_CONNECT_SERVER");
		AlertManager.ShowAlertOk(messageText, Loc.T("Connection failed", "IDS_CONNECTION_FAILED"), AlertClass.Type.ALERT_INFO, inCallback);
	}

    public void ProcessAndroidBackButtonPress()
    {
        // The stack is null until Initialise. Beyond that, activeScreen still needs at least one
        // screen on it.
        if (_screenStack != null)
        {
            // A substring match on the GameObject name, such as "Screen_MainMenu", asks to quit
            // instead of going back.
            if (activeScreen.name.Contains("MainMenu"))
            {
                ShowQuitAlert();
            }
            else
            {
                activeScreen.BackButtonTriggeredHandler();
            }
        }
    }

    public void ShowQuitAlert()
    {
        // Choosing the close action of the Yes/No alert runs QuitGameAlertCloseHandler.
        AlertManager.ShowAlertYesNo(Loc.T("Do you want to exit ZEN KOI?", "IDS_QUIT_GAME_MESSAGE", "ZEN KOI"),
            Loc.T("Quit Game?", "IDS_QUIT_GAME_TITLE"), AlertClass.Type.ALERT_WARNING, QuitGameAlertCloseHandler);
    }

    void QuitGameAlertCloseHandler()
    {
        // Application.Quit has no effect in the Unity editor.
        Application.Quit();
    }
}
