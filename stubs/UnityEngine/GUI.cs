// Stands in for Unity's immediate-mode GUI (GUI, GUIStyle, GUIStyleState, TextAnchor): nothing is drawn, labels are dropped.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public sealed class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUI
	{
		/// <summary>
		/// Draws nothing, unlike Unity, which draws the label.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style)
		{
		}
	}
}
