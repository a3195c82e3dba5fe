/// <summary>
/// Mutable float x/y pair, set at construction or by setTo.
/// </summary>
public class Point
{
	public float x;
	public float y;

	public Point(float inX, float inY)
	{
		x = inX;
		y = inY;
	}

	public void setTo(float inX, float inY)
	{
		x = inX;
		y = inY;
	}
}
