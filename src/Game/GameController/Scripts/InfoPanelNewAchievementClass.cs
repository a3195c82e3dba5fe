/*
 * An info panel for a newly earned award, built from an achievement JSON node and its index. The
 * icon and description read _achievement, which stays null unless Initialise(int, JSONNode) has
 * run. The index forms the translation key, so index 3 gives IDS_ACHIEVEMENT_NAME_3, passed
 * together with the node's displayName. Tapping opens the awards screen over the main menu.
 */
using UnityEngine;
using SimpleJSON;
using lib.locale;
using AssetBundles;

public class InfoPanelNewAchievementClass : InfoPanelClass
{
	private int _achievementIndex;
	private JSONNode _achievement;

	public void Initialise(int inAchievementIndex, JSONNode inAchievement)
	{
		_achievementIndex = inAchievementIndex;
		_achievement = inAchievement;
		base.Initialise();
	}

	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", _achievement["displayIcon"].Value, false); } }

	protected override string PanelTitleText { get { return Loc.T("New award!", "IDS_INFO_PANEL_NEW_ACHIEVEMENT"); } }

	protected override string PanelDescriptionText { get { return Loc.T(_achievement["displayName"].Value, "IDS_ACHIEVEMENT_NAME_" + _achievementIndex); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		GameController.Obj.screenNavigator.Push("Awards");
		GameController.Obj.screenNavigator.RewriteStack(new string[] { "MainMenu", "Awards" });
	}
}
