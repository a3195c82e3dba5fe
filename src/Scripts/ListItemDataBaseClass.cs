/*
 * Empty base type that lets a row hold any kind of data through one Data property.
 */
using UnityEngine;

public class ListItemDataBaseClass {
}
