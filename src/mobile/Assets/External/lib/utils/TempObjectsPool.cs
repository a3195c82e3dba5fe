using UnityEngine;

namespace lib.utils
{
// shared scratch objects, to avoid allocating in per-frame code
public static class TempObjectsPool
{
	public static Vec2 _vector2 = new Vec2(0f, 0f);
	public static Vector2 _point = new Vector2(0f, 0f);
}
}
