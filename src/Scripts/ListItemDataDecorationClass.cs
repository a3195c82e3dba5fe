/*
 * Row data type whose only member is a private string constant.
 */
using UnityEngine;

public class ListItemDataDecorationClass : ListItemDataBaseClass {
	private const string ESSENCE_TAG = "essence";
}
