using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class StackProcessor
{
	private static string _screenStack;
	
	private const float DELAY_TIMEOUT = 20f;

	private static Dictionary<string, string> _acronymsAndNamesDict = new Dictionary<string, string> {
		{ "mm", "MainMenu" },
		{ "po", "Pond" },
		{ "ab", "ZalviVo" },
		{ "ck", "CollectionPatterns" },
		{ "cr", "Credits" },
		{ "el", "EggList" },
		{ "kl", "FishList" },
		{ "in", "Inbox" },
		{ "sb", "ShopBoosts" },
		{ "sa", "ShopAgilityBoost" },
		{ "ss", "ShopSpeedBoost" },
		{ "sc", "ShopChooseCollectorsPattern" },
		{ "sn", "ShopChooseNormalPattern" },
		{ "sh", "Shop" },
		{ "sp", "ShopGetPearls" },
		{ "PP", "GetPearls" },
		{ "PS", "Support" },
	};

	private static string ProcessAcronym(string inString)
	{
		if (_acronymsAndNamesDict.ContainsKey(inString)) {
			return _acronymsAndNamesDict[inString];
		}
		
		return null;
	}
	
	public static void TryProcessScreenStack()
	{
		if (_screenStack != null) {
			bool gameControllerRunning = (GameController.Obj != null);
			
			PopupManagerClass popupManager = PopupManagerClass.Obj;
			ScreenNavigator navigator = gameControllerRunning ? GameController.Obj.screenNavigator : null;
			
			if (popupManager != null && navigator != null) {
				PopupBaseClass startingPopup = null;

				int stackLength = _screenStack.Length / 2;
				List<string> processedScreenStack = new List<string>();
				
				for (int index = 0; index < stackLength; index++) {
					string acronym = _screenStack.Substring(index * 2, 2);
					
					if (acronym.Any(char.IsUpper)) {
						startingPopup = popupManager.GetPopup(ProcessAcronym(acronym));
					} else {
						processedScreenStack.Add(ProcessAcronym(acronym));
					}
				}

				if (processedScreenStack.Count > 0 && !processedScreenStack.Contains(null)) {
					string targetScreen = processedScreenStack[processedScreenStack.Count - 1];
					
					// Ensure that the target screen is not already active, then we don't want a double up of the Screen.PushedTransition.
					if (navigator.activeScreen != navigator.GetScreenReferenceByName(targetScreen)) {
						navigator.PushImmediate(targetScreen);
					}
					
					navigator.RewriteStack(processedScreenStack.ToArray());
				}
				
				// NB: Must be called after the screen has been pushed (as we do here, via PushImmediate,
				// in case the target screen is the same as the current screen).
				if (popupManager.NumActivePopups > 0) {
					popupManager.CloseAllPopupsImmediate();
				}

				// Reset the main logo screen state
				if(ZalviVoExtraFunctions.Instance != null)
				{
					ZalviVoExtraFunctions.Instance.Restart();
				}
				
				if (startingPopup != null) {
					startingPopup.Show(0.401f);
				}
			}
			
			_screenStack = null;
		}
	}
	
	public static string ScreenStack {
		set {
			if (_screenStack==null) {
				_screenStack = value;
			}
		}
	}
}
