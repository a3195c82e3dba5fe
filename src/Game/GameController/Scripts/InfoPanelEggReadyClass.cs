/*
 * An info panel for a ready egg that keeps the id of the egg next to be ready at the time it was
 * initialised. Tapping opens that egg's details over the main menu and egg list, or the egg list
 * alone if no egg with that id is in the list.
 */
using UnityEngine;
using lib.locale;
using AssetBundles;

public class InfoPanelEggReadyClass : InfoPanelClass
{
	private int _readyEggId = -1;

	public override void Initialise()
	{
		// Stored before base.Initialise runs, so the id is in place for anything the base does.
		_readyEggId = GameClass.Obj.GameData.NextEggIdToBeReady;
		base.Initialise();
	}

	public int ReadyEggId
	{
		get { return _readyEggId; }
	}

	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconEggReady", false); } }

	protected override string PanelTitleText { get { return Loc.T("Ready!", "IDS_EGG_LIST_EGG_READY"); } }

	protected override string PanelDescriptionText { get { return Loc.T("This egg is ready to hatch", "IDS_EGG_DETAILS_EGG_READY"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		// Null entries in EggList are skipped.
		EggDataClass egg = GameClass.Obj.GameData.EggList.Find(e => e != null && e.Egid == _readyEggId);
		ScreenNavigator navigator = GameController.Obj.screenNavigator;
		if (egg != null)
		{
			GameClass.Obj.GameData.Context = egg;
			navigator.Push("EggDetails");
			navigator.RewriteStack(new string[] { "MainMenu", "EggList", "EggDetails" });
		}
		else
		{
			navigator.Push("EggList");
			navigator.RewriteStack(new string[] { "MainMenu", "EggList" });
		}
	}
}
