/*
 * Keeps the last awakened instance in a static field, which is cleared on destroy only while it
 * still points here. Restart stops the first child ScrollRect, inactive ones included, and puts
 * its content back at the origin.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZalviVoExtraFunctions : MonoBehaviour
{
	public static ZalviVoExtraFunctions Instance;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Restart()
	{
		ScrollRect scrollRect = GetComponentInChildren<ScrollRect>(true);
		if (scrollRect != null)
		{
			scrollRect.StopMovement();
			scrollRect.content.anchoredPosition = Vector2.zero;
		}
	}
}
