/*
 * Fills an achievements list one entry per call, with the caller stepping the display index up
 * from 0 until the call returns false. Index 0 reloads the achievements array from the game
 * services data and reads the recently-unlocked bitmask. When the index equals the current item
 * count, a new item is made from a prefab. A smaller index reuses the existing item with fresh
 * data. Each entry's data combines localised text, an icon, a reward looked up in pond data and
 * stored progress.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

using lib.locale;

public class ListCollectionAchievementsClass : ListCollectionBaseClass
{    
    private JSONArray _achievementsList;
    protected int _achievementsRecentlyUnlocked;

    public bool AddAchievementByDisplayIndex (int inDisplayIndex)
    {
        bool moreToLoad = false;
        
        if (inDisplayIndex == 0)
        {
            // Index 0 has to come first, because later indices read the array loaded here.
            _achievementsList = GameClass.Obj.GameServicesData["achievements"].AsArray;
            _achievementsRecentlyUnlocked = GameClass.Obj.GameData.GetAchievementsRecentlyUnlocked();
        }

        if (inDisplayIndex < _achievementsList.Count)
        {


            // An index equal to Count appends a new item, while a lower index refreshes an item
            // left from an earlier fill.
            if (inDisplayIndex == Count)
            {
                ListItemAchievementsClass newObj = PrefabInstantiator.Obj.MakeListItemAchievement().GetComponent<ListItemAchievementsClass>();
                newObj.transform.SetParent(this.transform, false);
                
                
                newObj.Data = GetNewData(inDisplayIndex);
                AddItem(newObj, inSetHeight: true);
            }
            else
            {
                ReplaceData(inDisplayIndex, GetNewData(inDisplayIndex));
                ShowItem(inDisplayIndex);
            }
        }

        // For three achievements, indices 0 to 2 return true and index 3 returns false, which ends
        // the caller's loop.
        moreToLoad = inDisplayIndex < _achievementsList.Count;
        
        return moreToLoad;
    }
    
    private ListItemDataAchievementClass GetNewData (int inIndex)
    {
        JSONNode rewards = GameClass.Obj.PondData["rewards"];
        GameDataClass gameData = GameClass.Obj.GameData;
        
        JSONClass achievement = _achievementsList[inIndex].AsObject;
        
        // Bit inIndex of the mask flags a recent unlock. For example, a mask of 5 (binary 101)
        // marks indices 0 and 2.
        bool recentlyUnlocked = ((_achievementsRecentlyUnlocked >> inIndex) & 0x01) == 1;
        
        // The name and description keys carry the index as a suffix. The reward is found by the
        // achievement's "rewards" string.
        ListItemDataAchievementClass newData = new ListItemDataAchievementClass(Loc.T((string)achievement["displayName"],"IDS_ACHIEVEMENT_NAME_" + inIndex),
                                                                                Loc.T((string)achievement["description"], "IDS_ACHIEVEMENT_DESC_" + inIndex),
                                                                                (string)achievement["displayIcon"],
                                                                                rewards[(string)achievement["rewards"]],
                                                                                gameData.GetAchievementProgress(inIndex),
                                                                                recentlyUnlocked );
        
        return newData;
    }
 
}
