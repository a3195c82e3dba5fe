using System.Collections.Generic;

// items made in advance and handed out again: Get takes a free one, Release gives it back
public class Pool<T>
{
	private List<T> _items = new List<T>();
	private List<bool> _active = new List<bool>();

	public void Add(T inItem, bool inIsActive)
	{
		_items.Add(inItem);
		_active.Add(inIsActive);
	}

	// a free item, now marked as in use; default when every item is in use
	public T Get()
	{
		int index;
		return Get(out index);
	}

	public T Get(out int outIndex)
	{
		for (int i = 0; i < _items.Count; i++)
		{
			if (!_active[i])
			{
				_active[i] = true;
				outIndex = i;
				return _items[i];
			}
		}
		outIndex = -1;
		return default(T);
	}

	public void Release(T inItem)
	{
		int index = _items.IndexOf(inItem);
		if (index >= 0)
		{
			_active[index] = false;
		}
	}
}
