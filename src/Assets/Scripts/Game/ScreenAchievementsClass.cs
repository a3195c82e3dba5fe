/*
 * Awards screen. Each activation clears new-achievement popups and rebuilds the list from index 0,
 * adding one achievement per CONSTANTDELAY. When the list is done, it marks recent unlocks as
 * seen.
 */
using System.Collections;
using UnityEngine;

public class ScreenAchievementsClass : ScreenPanelListClass
{	
	[SerializeField] private GameObject _gameCenterButtonGroup;
	[SerializeField] private GameObject _gpgsButtonGroup;
	[SerializeField] private GameObject _amzButtonGroup;
	
	// ==========================
	// Setup
	// ==========================
	protected override void Initialise()
	{
		_headerTitle = lib.locale.Loc.T("Awards", "IDS_AWARDS_HEADER");
		
		base.Initialise();
	}

	public override void SetActive(bool inActive)
	{
		// Resets the list position so every activation refills the list from the first
		// achievement.
		_nextAddListItemIndex = 0;
		
		base.SetActive(inActive);
	}
	
	// ==========================
	// Update Based Functions
	// ==========================
	protected override IEnumerator RefreshListItems(float inDelayTime)
	{
		ScreenPondClass.Obj.InfoPanelController.RemoveAllInfoPanelOfType(typeof(InfoPanelNewAchievementClass));
		
		// Waiting inDelayTime minus CONSTANTDELAY before the loop's own CONSTANTDELAY wait puts
		// the first item at exactly inDelayTime.
		yield return new WaitForSeconds(inDelayTime-CONSTANTDELAY);
		
		ListCollectionAchievementsClass listCollection = ((ListCollectionAchievementsClass)ListCollection);
		
		bool haveMoreAchievements;
		
		do
		{
			yield return new WaitForSeconds(CONSTANTDELAY);
		
			// The index also advances past the call that returns false, and that call ends the
			// loop.
			haveMoreAchievements = listCollection.AddAchievementByDisplayIndex(_nextAddListItemIndex);
			++_nextAddListItemIndex;
		}while(haveMoreAchievements);
		
		GameClass.Obj.GameData.ResetAchievementsRecentlyUnlocked();
	}
	
	// ==========================
	// button callbacks
	// ==========================
	public void AchievementsButtonHandler()
	{
		GameServicesClass.ShowAchievements();
	}

}
