/*
 * Registers every popup found under the fish and non-fish holder transforms, indexing each by its
 * name without the "Popup_" prefix and by its component type, and deactivates them.
 * OrderedDictionary keeps registration order, fish holder first, which FirstVisiblePopup scans
 * backwards. Both GetPopup overloads call Initialise on first use if it has not run. The other
 * members iterate the name index to hide popups or query which are active.
 */
using System;
using System.Collections.Specialized;
using UnityEngine;

public class PopupManagerClass : MonoBehaviour
{
	public static PopupManagerClass Obj;

	private OrderedDictionary		_popupLookupByName;
	private OrderedDictionary		_popupLookupByType;

	[SerializeField]
	private Transform				_fishPopupsHolder;
	[SerializeField]
	private Transform				_nonFishPopupsHolder;


	public void Initialise()
	{
		Obj = this;

		_popupLookupByName = new OrderedDictionary();
		_popupLookupByType = new OrderedDictionary();
		RegisterChildPopups(_fishPopupsHolder);
		RegisterChildPopups(_nonFishPopupsHolder);
	}


	private void RegisterChildPopups(Transform inParent)
	{
		for (int childIndex = 0; childIndex < inParent.childCount; childIndex++)
		{
			Transform child = inParent.GetChild(childIndex);
			PopupBaseClass popup = child.GetComponent<PopupBaseClass>();
			// Each child must carry a PopupBaseClass and a name starting with "Popup_": for
			// example, "Popup_LevelUnlock" becomes "LevelUnlock". A repeated name or type makes
			// Add throw.
			_popupLookupByName.Add(popup.name.Substring("Popup_".Length), popup);
			_popupLookupByType.Add(popup.GetType(), popup);

			// Popups start hidden until shown.
			child.gameObject.SetActive(false);
		}
	}


	public PopupBaseClass GetPopup(string inName)
	{
		// Null when called from screenIntro->build
		if (_popupLookupByName == null)
		{
			Initialise();
		}

		PopupBaseClass outPopup = null;
		if (_popupLookupByName.Contains(inName))
		{
			outPopup = _popupLookupByName[inName] as PopupBaseClass;
		}

		return outPopup;
	}


	public PopupBaseClass GetPopup(Type inType)
	{
		// Null when called from screenIntro->build
		if (_popupLookupByType == null)
		{
			Initialise();
		}

		PopupBaseClass outPopup = null;
		if (_popupLookupByType.Contains(inType))
		{
			outPopup = _popupLookupByType[inType] as PopupBaseClass;
		}

		return outPopup;
	}


	public void HideAllPopups()
	{
		foreach (PopupBaseClass popup in _popupLookupByName.Values)
		{
			if (popup.isActiveAndEnabled)
			{
				popup.StartHide();
			}
		}
	}


	public void CloseAllPopupsImmediate()
	{
		foreach (PopupBaseClass popup in _popupLookupByName.Values)
		{
			if (popup.isActiveAndEnabled)
			{
				popup.HideImmediate();
			}
		}
	}


	public int NumActivePopups
	{
		get
		{
			int count = 0;
			foreach (PopupBaseClass popup in _popupLookupByName.Values)
			{
				// Counts by activeSelf, whereas HideAllPopups and CloseAllPopupsImmediate test
				// isActiveAndEnabled.
				if (popup.gameObject.activeSelf)
				{
					count++;
				}
			}
			return count;
		}
	}


	public PopupBaseClass FirstVisiblePopup {
		get {
			PopupBaseClass popup = null;
			// Integer indexing follows registration order, so this returns the last-registered
			// popup that is active.
			for (int listIndex = _popupLookupByName.Count - 1; listIndex >= 0; listIndex--)	// Backwards as want last in list (so most recent)
			{
				PopupBaseClass possible = _popupLookupByName[listIndex] as PopupBaseClass;
				if (possible.gameObject.activeSelf)
				{
					popup = possible;
					break;
				}
			}
			return popup;
		}
	}
}
