/*
 * Holds the inbox items parsed from the server's '#'-separated string. FromString rebuilds the
 * list each time but reuses an old item object whose raw text matches, so per-item state such as
 * PendingResponse survives a refresh. PendingCount counts the items so flagged, and ItemAt returns
 * null for an index out of range.
 */
using System;
using System.Collections.Generic;

public class InboxClass
{
	public const char ITEM_SEPARATOR = '#';

	private readonly List<InboxItemClass> _items = new List<InboxItemClass>();

	public InboxClass()
	{
	}

	public int length
	{
		get { return _items.Count; }
	}

	public int PendingCount
	{
		get { return _items.FindAll(item => item.PendingResponse).Count; }
	}

	public InboxItemClass ItemAt(int inIndex)
	{
		return (inIndex >= 0 && inIndex < _items.Count) ? _items[inIndex] : null;
	}

	// The server sends the whole inbox: items still there keep their object (and pending state)
	public void FromString(string inData)
	{
		List<InboxItemClass> items = new List<InboxItemClass>();
		if (!string.IsNullOrEmpty(inData))
		{
			foreach (string itemData in inData.Split(new char[] { ITEM_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries))
			{
				// The Contains check pairs duplicates one to one: two identical strings reuse two
				// distinct old objects, and a new object is made once the old ones run out.
				InboxItemClass existing = _items.Find(item => item.ToString() == itemData && !items.Contains(item));
				items.Add(existing ?? new InboxItemClass(itemData));
			}
		}

		_items.Clear();
		_items.AddRange(items);
	}

	public void RemoveAllItems()
	{
		_items.Clear();
	}

	public void RemoveItem(InboxItemClass inItem)
	{
		_items.Remove(inItem);
	}
}
