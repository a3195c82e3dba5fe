/*
 * Holds prefab references assigned in the Unity inspector and hands out new copies of them through
 * a global instance. Awake stores the component in the static Obj, so callers reach it as
 * PrefabInstantiator.Obj.MakeX() once this object has awoken. Each Make method clones its own
 * prefab field with Instantiate and keeps no reference to the result. The caller therefore owns
 * each clone and is responsible for parenting, positioning and destroying it.
 */
using UnityEngine;

/**
* The purpose of this class is to hold references for all screens in the game that are instantiated at runtime. Usage of this class should be minimised as the enormous number of
* references inside it will do a lot for any dependency-tracking functionality.
*/
public class PrefabInstantiator : MonoBehaviour
{
	#region Editor variables

	/// <summary>
	/// Prefab slots set in the inspector, one for each Make method below; if a slot is left
	/// unassigned, its Make method throws, because Instantiate rejects a null original.
	/// </summary>
	public GameObject AgilityEnergy;
	public GameObject AscensionCutscene;
	public GameObject DecorationHidingPlant;
	public GameObject DecorationImage;
	public GameObject DecorationPondSymbol;
	public GameObject DecorationRock;
	public GameObject DecorationStingingPlant;
	public GameObject EggForScene;
	public GameObject EggForUI;
	public GameObject InfoPanel;
	public GameObject Koi;
	public GameObject LevelGauge;
	public GameObject ListItemAccount;
	public GameObject ListItemAchievement;
	public GameObject ListItemFishSlot;
	public GameObject ListItemPearls;
	public GameObject ListItemCollectionPattern;
	public GameObject ListItemCollectionColour;
	public GameObject ListItemDragonPattern;
	public GameObject ListItemDragonColour;
	public GameObject ListItemRanking;
	public GameObject ListItemFriend;
	public GameObject ListItemInboxItem;
	public GameObject ListItemNewsItem;
	public GameObject ListItemRandomNormalKoi;
	public GameObject ListItemRandomCollectorsKoi;
	public GameObject ListItemBoost;
	public GameObject PearlSparkle;
	public GameObject PreyAngel;
	public GameObject PreyBoatman;
	public GameObject PreyDart;
	public GameObject PreyJelly;
	public GameObject PreyLeaf;
	public GameObject PreyPuffer;
	public GameObject PreySticky;
	public GameObject PreyTadpole;
	public GameObject PreyUpDownFish;
	public GameObject PreyShield;
	public GameObject RewardPanel;
	public GameObject SpeedEnergy;
	public GameObject TreasureFlower;
	public GameObject UiKoi;
	public GameObject UiImage;
	public GameObject UnlockGemUI;
	public GameObject UnlockPortalUI;
	public GameObject UnlockPreyUI;
	public GameObject YieldEgg;

	/// <summary>
	/// Null until Awake runs; if more than one PrefabInstantiator awakes, the last one to do so
	/// replaces the earlier reference.
	/// </summary>
	public static PrefabInstantiator Obj;

	#endregion

	#region Instantiation

	/// <summary>
	/// Instantiate is called with no parent or position, so the clone starts at the scene root with
	/// the prefab's own transform values and a "(Clone)" suffix on its name.
	/// </summary>
	public GameObject MakeAgilityEnergy()
	{
		return Instantiate(AgilityEnergy);
	}

	public GameObject MakeAscensionCutscene()
	{
		return Instantiate(AscensionCutscene);
	}

	public GameObject MakeDecorationHidingPlant()
	{
		return Instantiate(DecorationHidingPlant);
	}

	public GameObject MakeDecorationImage()
	{
		return Instantiate(DecorationImage);
	}

	public GameObject MakeDecorationPondSymbol()
	{
		return Instantiate(DecorationPondSymbol);
	}

	public GameObject MakeDecorationRock()
	{
		return Instantiate(DecorationRock);
	}

	public GameObject MakeDecorationStingingPlant()
	{
		return Instantiate(DecorationStingingPlant);
	}

	public GameObject MakeEggForScene()
	{
		return Instantiate(EggForScene);
	}

	public GameObject MakeEggForUI()
	{
		return Instantiate(EggForUI);
	}

	public GameObject MakeInfoPanel()
	{
		return Instantiate(InfoPanel);
	}

	public GameObject MakeKoi()
	{
		return Instantiate(Koi);
	}

	public GameObject MakeLevelGauge()
	{
		return Instantiate(LevelGauge);
	}

	/// <summary>
	/// Each call returns a new, independent object; nothing here pools or reuses clones, so every
	/// call costs a full instantiation and adds another object the caller must eventually destroy.
	/// </summary>
	public GameObject MakeListItemAccount()
	{
		return Instantiate(ListItemAccount);
	}

	public GameObject MakeListItemAchievement()
	{
		return Instantiate(ListItemAchievement);
	}

	public GameObject MakeListItemFishSlot()
	{
		return Instantiate(ListItemFishSlot);
	}
	
	public GameObject MakeListItemCollectionPattern()
	{
		return Instantiate(ListItemCollectionPattern);
	}

	public GameObject MakeListItemCollectionColour()
	{
		return Instantiate(ListItemCollectionColour);
	}

	public GameObject MakeListItemDragonPattern()
	{
		return Instantiate(ListItemDragonPattern);
	}
	
	public GameObject MakeListItemDragonColour()
	{
		return Instantiate(ListItemDragonColour);
	}
	
	public GameObject MakeListItemRanking()
	{
		return Instantiate(ListItemRanking);
	}

	public GameObject MakeListItemFriend()
	{
		return Instantiate(ListItemFriend);
	}

	public GameObject MakeListItemPearls()
	{
		return Instantiate(ListItemPearls);
	}
	
	public GameObject MakeListItemInboxItem()
	{
		return Instantiate(ListItemInboxItem);
	}

	public GameObject MakeListItemNewsItem()
	{
		return Instantiate(ListItemNewsItem);
	}

	public GameObject MakeListItemRandomNormalKoi()
	{
		return Instantiate(ListItemRandomNormalKoi);
	}

	public GameObject MakeListItemRandomCollectorsKoi()
	{
		return Instantiate(ListItemRandomCollectorsKoi);
	}
	
	public GameObject MakeListItemBoost()
	{
		return Instantiate(ListItemBoost);
	}

	public GameObject MakePearlSparkle()
	{
		return Instantiate(PearlSparkle);
	}

	/// <summary>
	/// The prey factories follow the same rule: the returned clone has no parent, and any placement
	/// or setup has to happen in the caller after this returns.
	/// </summary>
	public GameObject MakePreyAngel()
	{
		return Instantiate(PreyAngel);
	}

	public GameObject MakePreyBoatman()
	{
		return Instantiate(PreyBoatman);
	}

	public GameObject MakePreyDart()
	{
		return Instantiate(PreyDart);
	}

	public GameObject MakePreyJelly()
	{
		return Instantiate(PreyJelly);
	}

	public GameObject MakePreyLeaf()
	{
		return Instantiate(PreyLeaf);
	}

	public GameObject MakePreyPuffer()
	{
		return Instantiate(PreyPuffer);
	}

	public GameObject MakePreySticky()
	{
		return Instantiate(PreySticky);
	}

	public GameObject MakePreyTadpole()
	{
		return Instantiate(PreyTadpole);
	}

	public GameObject MakePreyUpDownFish()
	{
		return Instantiate(PreyUpDownFish);
	}

	public GameObject MakePreyShield()
	{
		return Instantiate(PreyShield);
	}

	public GameObject MakeRewardPanel()
	{
		return Instantiate(RewardPanel);
	}

	public GameObject MakeSpeedEnergy()
	{
		return Instantiate(SpeedEnergy);
	}

	public GameObject MakeTreasureFlower()
	{
		return Instantiate(TreasureFlower);
	}

	public GameObject MakeUiKoi()
	{
		return Instantiate(UiKoi);
	}
    
	public GameObject MakeUiImage()
	{
		return Instantiate(UiImage);
	}

	public GameObject MakeUnlockGemUI()
	{
		return Instantiate(UnlockGemUI);
	}

	public GameObject MakeUnlockPortalUI()
	{
		return Instantiate(UnlockPortalUI);
	}

	public GameObject MakeUnlockPreyUI()
	{
		return Instantiate(UnlockPreyUI);
	}

	public GameObject MakeYieldEgg()
	{
		return Instantiate(YieldEgg);
	}

	#endregion

	/// <summary>
	/// Assigning in Awake makes Obj available to Start methods in the same scene load, since Unity
	/// runs every Awake before any Start; other Awake methods may run before this one and still see
	/// null.
	/// </summary>
	private void Awake()
	{
		Obj = this;
	}

}
