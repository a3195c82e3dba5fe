// Stands in for the UnityDeeplinks plugin: the app is never opened through a deep link here.
using UnityEngine;

public class UnityDeeplinks : MonoBehaviour
{
	public static bool HasDeeplink
	{
		get { return false; }
	}
}
