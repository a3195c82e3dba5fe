/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;
using lib.utils;
using lib.locale;

public class ListItemCollectionBaseClass : MonoBehaviour {
}
