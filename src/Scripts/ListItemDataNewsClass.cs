/*
 * Data for a news row holding a single URL string.
 */
using UnityEngine;

public class ListItemDataNewsClass : ListItemDataBaseClass {
	public string UrlData;

    public ListItemDataNewsClass(string inUrlData) {
		UrlData = inUrlData;
    }
}
