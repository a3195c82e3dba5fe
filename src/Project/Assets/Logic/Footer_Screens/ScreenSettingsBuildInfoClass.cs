/*
 * Shows GameClass.BuildInfo in the first Text on this object or its children at start, and does
 * nothing if none exists.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class ScreenSettingsBuildInfoClass : MonoBehaviour
{
	//============================================================================================================
	private void Start()
	{
		Text buildInfoLabel = GetComponentInChildren<Text>();
		if (buildInfoLabel != null)
		{
			buildInfoLabel.text = GameClass.BuildInfo;
		}
	}
}
