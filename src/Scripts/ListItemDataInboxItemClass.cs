/*
 * Row data holding one inbox item, set by the constructor.
 */
using UnityEngine;

public class ListItemDataInboxItemClass : ListItemDataBaseClass {
	public InboxItemClass InboxItem;
	
	public ListItemDataInboxItemClass(InboxItemClass inInboxItem) {
		InboxItem = inInboxItem;
	}
}
