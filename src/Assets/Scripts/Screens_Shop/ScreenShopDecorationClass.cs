/*
 * Holds the decoration shop screen's state: a decoration list item object, category toggles and
 * their group, a current tag that starts as rocks, the data list and a refresh delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenShopDecorationClass : ScreenPanelListClass {
    [SerializeField]
    private GameObject _listItemDecoration;

    [SerializeField]
    private List<Toggle> _decorationToggles;
    private ToggleGroup _toggleGroup;

    private string _currentTag = "rocks";

    private List<ListItemDataDecorationClass> _decorationDataList;
    private float _listRefreshDelay = 0.05f;
}
