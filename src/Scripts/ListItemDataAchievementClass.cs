/*
 * Plain data for an achievement row; a Progress of exactly 1 marks completion, and the row clears
 * JustUnlocked once it has shown the red dot.
 */
using UnityEngine;
using SimpleJSON;

public class ListItemDataAchievementClass : ListItemDataBaseClass {
	public string Name;
	public string Description;
	public string Icon;
	public JSONNode Rewards;
	public float Progress;
	public bool JustUnlocked;

    public ListItemDataAchievementClass(string inName, string inDescription, string inIcon, JSONNode inRewards, float inProgress, bool inJustUnlocked) {
		Name = inName;
		Description = inDescription;
		Icon = inIcon;
		Rewards = inRewards;
		Progress = inProgress;
		JustUnlocked = inJustUnlocked;
    }
}
