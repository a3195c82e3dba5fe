/*
 * Fills the friends ranking list from server friend data merged with the local player's own score.
 * Showing the screen clears the list, subscribes PopulateListWithFriendsDataEventHandler to the
 * friends-data-ready event and requests the data. That handler unsubscribes itself, so each
 * request fills the list once, and FriendAdded subscribes again before asking for fresh data. Rows
 * are ranked by descending score and take their name and picture from a matched social friend
 * profile, the player's own details, or locally stored friend data. Hiding the screen removes the
 * subscription and the friend-added callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using SimpleJSON;
using lib.social;
using lib.locale;

public class ScreenRankingClass : ScreenPanelListClass
{
	[SerializeField] private Text _headingLabel;
	[SerializeField] private Text _subHeadingLabel;

	[SerializeField] private GameObject _gameCenterButtonGroup;
	[SerializeField] private GameObject _gpgsButtonGroup;
	[SerializeField] private GameObject _amzButtonGroup;

	/// <summary>
	/// The add-a-friend row is appended only while the list holds fewer than this plus one rows, so
	/// 20 friends plus the player (21 rows) leave it out.
	/// </summary>
	private static int MAX_RANKED_FRIENDS = 20;

	#region ScreenPanelListClass overrides
	public override void SetActive(bool inActive)
	{
		if (inActive)
		{
			// Clears rows from any earlier visit before the new data arrives.
			ListCollection.RunTimeReset();

			// Setup friends.
			GameClass.Obj.ServerFriendsDataReadyEvent += PopulateListWithFriendsDataEventHandler;
			// The handler is subscribed before the request so a reply raised during the call is
			// still caught.
			GameClass.Obj.GetServerFriendsData(15f);

			// Refresh list when a friend is added.
			GameFriendsClass.FriendAddedCallback = FriendAdded;
		}
		else
		{
			// Removing the handler on hide keeps a reply that arrives later from adding rows to an
			// inactive list.
			GameClass.Obj.ServerFriendsDataReadyEvent -= PopulateListWithFriendsDataEventHandler;
			GameFriendsClass.FriendAddedCallback = null;
		}

		base.SetActive(inActive);
	}
	
	/// <summary>
	/// Yields one frame and adds no rows; this screen's rows come from
	/// PopulateListWithFriendsDataEventHandler instead.
	/// </summary>
	protected override IEnumerator RefreshListItems(float inDelayTime)
	{
		yield return null;
	}

	#endregion

	#region ScreenBaseClass overrides

	protected override void Initialise()
	{
		_headerTitle = Loc.T("Ranking", "IDS_RANKING_HEADER");

		base.Initialise();

		_headingLabel.text = Loc.T("Friends Ranking", "IDS_FRIENDS_RANKING_HEADING");
		_subHeadingLabel.text = Loc.T("Ranked by dragon points", "IDS_GLOBAL_RANKING_SUBHEADING");
	}

	#endregion

	#region Event Handlers
	
	//============================================================================================================
	private void PopulateListWithFriendsDataEventHandler(object sender, EventArgs e)
	{
		GameClass game = GameClass.Obj;
		GameDataClass gameData = game.GameData;
		// Unsubscribes straight away so one request fills the list once; FriendAdded subscribes
		// again before its own request.
		game.ServerFriendsDataReadyEvent -= PopulateListWithFriendsDataEventHandler;
		// Clears existing rows so filling the list again after a friend is added does not
		// duplicate them.
		ListCollection.RunTimeReset();
		
		FacebookClass fb = FacebookClass.Obj;
		// With no friend data, the else branch below shows only the player, as rank 1.
		if (game.ServerFriendsData != null && game.ServerFriendsData.Count > 0)
		{
			List<JSONClass> allFriendsScoreData = new List<JSONClass>();
			
			// Add the friends data.
			foreach (JSONClass friend in game.ServerFriendsData)
			{
				allFriendsScoreData.Add(friend);
			}

			// Add the player data.
			JSONClass playersScore = new JSONClass();
			// The player's entry is built in the same shape as the server rows so it sorts
			// alongside them, and its player flag carries through to the row data below.
			playersScore["uid"] = fb.Uid;
			playersScore["fbid"] = fb.SocialPlatformUid;
			playersScore["score"].AsInt = gameData.DragonPoints;
			playersScore["player"].AsBool = true;
			
			allFriendsScoreData.Add(playersScore);

			// Enumerable.OrderByDescending is stable, so on equal scores friends keep server order
			// and the player, added last, ranks after them. Example: friend scores 300 and 120
			// with the player's 200 give the order 300, 200, 120 and ranks 1, 2, 3.
			List<JSONClass> rankedData = allFriendsScoreData.OrderByDescending(o => o["score"].AsInt).ToList();
			
			// Add all the facebook friends with rank.
			for (int i = 0; i < rankedData.Count; i++)
			{
				// Get the friend social id.
				string fbid = rankedData[i]["fbid"];
				string uid = rankedData[i]["uid"];
				
				// Get the facebook friend profile.
				int fbFriendProfileIndex = -1;
				// Finds the social friend whose platform id matches this row. The index found is
				// then used in FriendsSocialDataList, so that list must stay index-aligned with
				// FriendsPlatformUids.
				if (fb != null && fbid != null)
				{
					for (int findex = 0; findex < fb.FriendsPlatformUids.Count; findex++)
					{
						if (fb.FriendsPlatformUids[findex] == fbid)
						{
							fbFriendProfileIndex = findex;
							break;
						}
					}
				}
				UserProfileClass fbFriendProfile = (fbFriendProfileIndex == -1) ? null : fb.FriendsSocialDataList[fbFriendProfileIndex];
				
				// Setup the ranking data.
				string friendName = Loc.T("A friend", "IDS_A_FRIEND");
				// These defaults are used when no profile supplies a name or picture.
				string picUrl = string.Empty;
				if (fbFriendProfile != null) // A facebook friend.
				{
					friendName = fbFriendProfile.Name;
					picUrl = fbFriendProfile.PictureUrl;
				}
				else if (rankedData[i]["uid"].Value == fb.Uid) // The current player.
				{
					// The player's row is recognised by its uid matching the social uid. Its
					// picture prefers MyPictureURL, then the stored profile picture, and is
					// otherwise empty.
					friendName = Loc.T("You", "IDS_YOU");
					
					picUrl = GameFriendsClass.IsValidFriendProperty(fb.MyPictureURL) ? fb.MyPictureURL :
						GameFriendsClass.IsValidFriendProperty(gameData.PlayerProfile.PictureUrl) ? gameData.PlayerProfile.PictureUrl : string.Empty;
				}
				else // A fake friend.
				{
					// Rows that are neither a matched social friend nor the player are looked up
					// in local game data, and each of their name and picture replaces the default
					// only when IsValidFriendProperty accepts it.
					UserProfileClass fakeFriendProfile = gameData.GetFriend(uid);
					if (fakeFriendProfile != null)
					{
						if (GameFriendsClass.IsValidFriendProperty(fakeFriendProfile.Name))
						{
							friendName = fakeFriendProfile.Name;
						}
						
						if (GameFriendsClass.IsValidFriendProperty(fakeFriendProfile.PictureUrl))
						{
							picUrl = fakeFriendProfile.PictureUrl;
						}
					}
				}

				// Rank is the 1-based sort position. The player flag defaults to false for server
				// rows that carry no player key, and the last argument is true only for the
				// add-a-friend row.
				ListItemDataRankingClass lidRanking = new ListItemDataRankingClass(i + 1, 
				                                                                   uid, 
				                                                                   picUrl, 
				                                                                   friendName, 
				                                                                   rankedData[i]["score"].AsInt,
				                                                                   (rankedData[i]["player"] == null) ? false : rankedData[i]["player"].AsBool,
				                                                                   false);
				
				// Each row is a new prefab instance, parented under the list before its data is
				// assigned and it is added.
				ListItemRanking newRankItem = PrefabInstantiator.Obj.MakeListItemRanking().GetComponent<ListItemRanking>();
				newRankItem.transform.SetParent(ListCollection.transform);
				newRankItem.Data = lidRanking;
				ListCollection.AddItem(newRankItem, false, true);
			}
		}
		else // Haven't got any friends, only add yourself to the cannon.
		{
			// Uses MyPictureURL directly, without the fallback chain applied in the ranked branch.
			ListItemDataRankingClass lidRanking = new ListItemDataRankingClass(1, 
			                                                                   fb.Uid,
			                                                                   fb.MyPictureURL, 
			                                                                   Loc.T("You", "IDS_YOU"),
				                                                               gameData.DragonPoints, 
			                                                                   true,
			                                                                   false);
			ListItemRanking newRankItem = PrefabInstantiator.Obj.MakeListItemRanking().GetComponent<ListItemRanking>();
			newRankItem.transform.SetParent(ListCollection.transform);
			newRankItem.Data = lidRanking;
			ListCollection.AddItem(newRankItem, false, true);
		}

		// Add "Add a friend" placeholder only where applicable.
		if (ListCollection.Count < MAX_RANKED_FRIENDS + 1)
		{
			// Its rank continues after the last row (for example, 3 rows give rank 4), with an
			// empty uid and picture and a score of 0.
			ListItemDataRankingClass lidRanking = new ListItemDataRankingClass(ListCollection.Count + 1,
			                                                                   string.Empty,
			                                                                   string.Empty, 
			                                                                   Loc.T("Add a friend", "IDS_ADD_A_FRIEND"), 
			                                                                   0,
			                                                                   false,
			                                                                   true);

			ListItemRanking newRankItem = PrefabInstantiator.Obj.MakeListItemRanking().GetComponent<ListItemRanking>();
			newRankItem.transform.SetParent(ListCollection.transform);
			newRankItem.Data = lidRanking;
			ListCollection.AddItem(newRankItem, false, true);
		}
	}

	/// <summary>
	/// Set as GameFriendsClass.FriendAddedCallback while the screen is active; it subscribes the
	/// populate handler again, since that handler removed itself after the last fill, and then
	/// requests fresh data.
	/// </summary>
	private void FriendAdded()
	{
		// Refresh list.
		GameClass.Obj.ServerFriendsDataReadyEvent += PopulateListWithFriendsDataEventHandler;
		GameClass.Obj.GetServerFriendsData(7f);
	}

	#endregion

	#region User input handling
	public void LeaderboardsButtonHandler()
	{
		GameServicesClass.ShowLeaderboard();
	}

	#endregion
}
