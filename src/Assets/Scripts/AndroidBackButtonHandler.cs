/*
 * Each frame, a press of Escape (Android's back button) goes to the game's screen navigator,
 * unless either static switch is off.
 */
using UnityEngine;

public class AndroidBackButtonHandler : MonoBehaviour
{
	public static bool IsBackButtonEnabled = true;
	public static bool IsInputEnabled = true;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && IsBackButtonEnabled && IsInputEnabled && GameController.Obj.screenNavigator != null)
		{
			GameController.Obj.screenNavigator.ProcessAndroidBackButtonPress();
		}
	}
}
