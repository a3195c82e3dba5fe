/*
 * A list item that takes all of its display behaviour unchanged from ListItemRandomKoiBaseClass.
 */
using UnityEngine;
using UnityEngine.UI;
using lib.utils;
using lib.locale;

public class ListItemRandomKoiNormalClass : ListItemRandomKoiBaseClass {}
