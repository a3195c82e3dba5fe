/*
 * Each frame update copies the main camera's local x and y into the inherited x and y.
 */
using UnityEngine;

public class FloorTexturedClass : EasyMonoBehaviour
{
	private EasyMonoBehaviour _environment;

	public void FrameUpdate(float inElapsedSeconds, int inTicks)
	{
		x = Camera.main.transform.localPosition.x;
		y = Camera.main.transform.localPosition.y;
	}
}
