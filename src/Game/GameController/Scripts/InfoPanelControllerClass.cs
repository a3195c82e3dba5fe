/*
 * Queues the pond's info panels in a linked list and lets one move at a time. Panels join through
 * InfoPanelClass's static initialise event, and each time the static IsProcessing flag clears, the
 * next waiting panel gets a chance to start. Initialise must run first to hook these events and
 * the tray button, and OnDestroy unhooks them only if it did. A panel asked to go while animating
 * is marked PendingRemoval and destroyed by Update once minimised. Hiding the UI resets every
 * panel and holds the queue until it is shown again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The pond's info panels in one list: each new one fades in, stays its time, then slides into the tray this button opens.
public class InfoPanelControllerClass : MonoBehaviour
{
	/// <summary>
	/// Arrival order decides the queue: the first WaitingToFadeIn node starts next, and each panel
	/// keeps its own node in ListNode.
	/// </summary>
	private LinkedList<InfoPanelClass> _infoPanels = new LinkedList<InfoPanelClass>();
	private bool _uiVisible = true;
	/// <summary>
	/// While set, no waiting panel fades in.
	/// </summary>
	private bool _trayOpen;
	private bool _initialised;

	public void Initialise()
	{
		_initialised = true;
		// These events are static, so a destroyed controller that never unsubscribed would still
		// receive them.
		InfoPanelClass.OnInitialiseEvent += InfoPanelInitialisedHandler;
		InfoPanelClass.IsProcessingChangedEvent += IsProcessingChangedHandler;
		GameClass.Obj.GameData.EVENT_EGG_READY += EggReadyHandler;

		Button trayButton = GetComponent<Button>();
		if (trayButton != null)
		{
			trayButton.onClick.AddListener(TrayTriggeredHandler);
		}
	}

	private void OnDestroy()
	{
		if (_initialised)
		{
			InfoPanelClass.OnInitialiseEvent -= InfoPanelInitialisedHandler;
			InfoPanelClass.IsProcessingChangedEvent -= IsProcessingChangedHandler;
			if (GameClass.Obj != null && GameClass.Obj.GameData != null)
			{
				GameClass.Obj.GameData.EVENT_EGG_READY -= EggReadyHandler;
			}
		}
	}

	// one panel per type: an existing one is shown again rather than doubled
	public void InitialiseUniqueInfoPanel(Type inType, float inSecondsShown)
	{
		// A panel of the type that is already leaving is not found here, so a new one is made
		// beside it.
		InfoPanelClass panel = GetFirstInfoPanelOfType(inType);
		if (panel != null)
		{
			panel.SecondsToStartMinimiseAfterFadeIn = inSecondsShown;
			panel.TryRefresh();
			return;
		}
		panel = (InfoPanelClass)PrefabInstantiator.Obj.MakeInfoPanel().AddComponent(inType);
		panel.SecondsToStartMinimiseAfterFadeIn = inSecondsShown;
		panel.Initialise();
	}

	// every panel announces itself here when initialised (or refreshed): it joins the end of the list and waits its turn
	private void InfoPanelInitialisedHandler(object sender, EventArgs e)
	{
		InfoPanelClass panel = (InfoPanelClass)sender;
		panel.transform.SetParent(transform, false);
		panel.ListNode = _infoPanels.AddLast(panel);
		panel.CurrentPanelState = InfoPanelClass.PanelState.Normal;
		panel.ResetPanel();
		panel.CurrentTransitionState = InfoPanelClass.TransitionState.WaitingToFadeIn;
		// A panel arriving while the UI is hidden stays inactive, and TryStartNextPanel does
		// nothing until UiVisible is set again.
		panel.gameObject.SetActive(_uiVisible);
		TryStartNextPanel();
	}

	private void IsProcessingChangedHandler(object sender, EventArgs e)
	{
		if (!InfoPanelClass.IsProcessing)
		{
			TryStartNextPanel();
		}
	}

	// fades in the first waiting panel once all the others are out of the way
	private void TryStartNextPanel()
	{
		// The tray counts as closed once no panel is Extended or Extending, so the queue resumes
		// after the last extended panel has gone back.
		if (_trayOpen && !AnyPanelIs(InfoPanelClass.TransitionState.Extended) && !AnyPanelIs(InfoPanelClass.TransitionState.Extending))
		{
			_trayOpen = false;
		}
		if (!_uiVisible || _trayOpen || InfoPanelClass.IsProcessing)
		{
			return;
		}
		InfoPanelClass waiting = null;
		// Any state other than WaitingToFadeIn or Minimised means a panel is on show or moving, so
		// nothing starts. With Minimised, Extended, WaitingToFadeIn the Extended panel returns
		// early; with Minimised, WaitingToFadeIn, WaitingToFadeIn the second panel in the list
		// starts.
		foreach (InfoPanelClass panel in _infoPanels)
		{
			InfoPanelClass.TransitionState state = panel.CurrentTransitionState;
			if (state == InfoPanelClass.TransitionState.WaitingToFadeIn)
			{
				if (waiting == null)
				{
					waiting = panel;
				}
			}
			else if (state != InfoPanelClass.TransitionState.Minimised)
			{
				return;
			}
		}
		if (waiting != null)
		{
			waiting.TryStartProcess();
		}
	}

	private void TrayTriggeredHandler()
	{
		// Taps are ignored while the UI is hidden, while a panel is processing, or when the list
		// is empty.
		if (!_uiVisible || InfoPanelClass.IsProcessing || _infoPanels.Count == 0)
		{
			return;
		}
		if (_trayOpen)
		{
			_trayOpen = false;
			// Closing walks back from the end and starts only the last Extended panel; with none
			// extended, the queue is tried instead.
			for (LinkedListNode<InfoPanelClass> node = _infoPanels.Last; node != null; node = node.Previous)
			{
				if (node.Value.CurrentTransitionState == InfoPanelClass.TransitionState.Extended)
				{
					node.Value.TryStartProcess();
					return;
				}
			}
			TryStartNextPanel();
		}
		else if (AllPanelsAre(InfoPanelClass.TransitionState.Minimised))
		{
			// Opening needs every panel minimised, so a single waiting panel blocks it, and it
			// starts only the first panel in the list.
			_trayOpen = true;
			_infoPanels.First.Value.TryStartProcess();
		}
	}

	/// <summary>
	/// True for an empty list, and AnyPanelIs is then false.
	/// </summary>
	private bool AllPanelsAre(InfoPanelClass.TransitionState inState)
	{
		foreach (InfoPanelClass panel in _infoPanels)
		{
			if (panel.CurrentTransitionState != inState)
			{
				return false;
			}
		}
		return true;
	}

	private bool AnyPanelIs(InfoPanelClass.TransitionState inState)
	{
		foreach (InfoPanelClass panel in _infoPanels)
		{
			if (panel.CurrentTransitionState == inState)
			{
				return true;
			}
		}
		return false;
	}

	public void RemoveUniqueInfoPanel(Type inType)
	{
		InfoPanelClass panel = GetFirstInfoPanelOfType(inType);
		if (panel != null)
		{
			RemoveInfoPanel(panel);
		}
	}

	public void RemoveAllInfoPanelOfType(Type inType)
	{
		foreach (InfoPanelClass panel in GetAllInfoPanelsOfType(inType))
		{
			RemoveInfoPanel(panel);
		}
	}

	// a panel on show fades out; a hidden one goes at once; a sliding one goes when it has slid away
	public void RemoveInfoPanel(InfoPanelClass inPanel)
	{
		// A panel not in the list, including one already destroyed, is ignored, so a repeated call
		// does nothing.
		if (!_infoPanels.Contains(inPanel))
		{
			return;
		}
		switch (inPanel.CurrentTransitionState)
		{
			case InfoPanelClass.TransitionState.Minimised:
			case InfoPanelClass.TransitionState.WaitingToFadeIn:
				DestroyPanel(inPanel);
				TryStartNextPanel();
				break;
			case InfoPanelClass.TransitionState.FadingOut:
				break;
			case InfoPanelClass.TransitionState.Minimising:
				// Update destroys it once it reaches Minimised.
				inPanel.CurrentPanelState = InfoPanelClass.PanelState.PendingRemoval;
				break;
			default:
				inPanel.CurrentPanelState = InfoPanelClass.PanelState.PendingRemoval;
				// An inactive panel, as when the UI is hidden, would show no fade, so it is
				// destroyed at once.
				if (inPanel.gameObject.activeInHierarchy)
				{
					inPanel.StartFadingOut();
				}
				else
				{
					DestroyPanel(inPanel);
				}
				break;
		}
	}

	private void DestroyPanel(InfoPanelClass inPanel)
	{
		_infoPanels.Remove(inPanel);
		// Unparenting takes it out of this object's children at once, since Unity's Destroy acts
		// only at the end of the frame.
		inPanel.transform.SetParent(null);
		Destroy(inPanel.gameObject);
	}

	private void Update()
	{
		// panels asked to go while sliding away are removed once hidden
		for (LinkedListNode<InfoPanelClass> node = _infoPanels.First; node != null; )
		{
			// The next node is read first because DestroyPanel removes this one from the list.
			LinkedListNode<InfoPanelClass> next = node.Next;
			InfoPanelClass panel = node.Value;
			if (panel.CurrentPanelState == InfoPanelClass.PanelState.PendingRemoval && panel.CurrentTransitionState == InfoPanelClass.TransitionState.Minimised)
			{
				DestroyPanel(panel);
				TryStartNextPanel();
			}
			node = next;
		}
	}

	// panels on their way out do not count
	private static bool IsLeaving(InfoPanelClass inPanel)
	{
		return inPanel.CurrentPanelState == InfoPanelClass.PanelState.PendingRemoval || inPanel.CurrentTransitionState == InfoPanelClass.TransitionState.FadingOut;
	}

	public InfoPanelClass GetFirstInfoPanelOfType(Type inType)
	{
		foreach (InfoPanelClass panel in _infoPanels)
		{
			if (panel.GetType() == inType && !IsLeaving(panel))
			{
				return panel;
			}
		}
		return null;
	}

	public List<InfoPanelClass> GetAllInfoPanelsOfType(Type inType)
	{
		List<InfoPanelClass> panels = new List<InfoPanelClass>();
		foreach (InfoPanelClass panel in _infoPanels)
		{
			if (panel.GetType() == inType && !IsLeaving(panel))
			{
				panels.Add(panel);
			}
		}
		return panels;
	}

	// puts every panel back out of sight (their tweens stop while the pond is away); a new fish drops the old fish's panels
	public void ResetAndClearFishSpecificPanels(bool inClearFishSpecific)
	{
		_trayOpen = false;
		for (LinkedListNode<InfoPanelClass> node = _infoPanels.First; node != null; )
		{
			LinkedListNode<InfoPanelClass> next = node.Next;
			InfoPanelClass panel = node.Value;
			// Leaving panels are destroyed instead of reset, and fish-specific ones as well when
			// inClearFishSpecific is set.
			if (IsLeaving(panel) || (inClearFishSpecific && panel.IsFishSpecific))
			{
				DestroyPanel(panel);
			}
			else
			{
				panel.ResetPanel();
			}
			node = next;
		}
		// Reset panels no longer run their animations, so the static flags are cleared here; a
		// flag still set would keep TryStartNextPanel returning early.
		InfoPanelClass.IsCollapsing = false;
		InfoPanelClass.IsProcessing = false;
		TryStartNextPanel();
	}

	public bool UiVisible
	{
		get { return _uiVisible; }
		set
		{
			// Setting the same value again does nothing, so panels are not reset a second time.
			if (_uiVisible == value)
			{
				return;
			}
			_uiVisible = value;
			if (!_uiVisible)
			{
				// Panels are reset before being deactivated, and fish-specific ones are kept.
				ResetAndClearFishSpecificPanels(false);
			}
			foreach (InfoPanelClass panel in _infoPanels)
			{
				panel.gameObject.SetActive(_uiVisible);
			}
			Button trayButton = GetComponent<Button>();
			if (trayButton != null)
			{
				trayButton.interactable = _uiVisible;
			}
			Image trayImage = GetComponent<Image>();
			if (trayImage != null)
			{
				trayImage.enabled = _uiVisible;
			}
			TryStartNextPanel();
		}
	}

	private void EggReadyHandler(object sender, EventArgs e)
	{
		// A second egg-ready event while such a panel is present shows it again instead of adding
		// another.
		InitialiseUniqueInfoPanel(typeof(InfoPanelEggReadyClass), InfoPanelClass.HIDE_DELAY);
	}
}
