/*
 * Row data for a ranking entry: ids, a thumbnail URL, a label and a score, plus flags for the
 * player's own row and an add button.
 */
using UnityEngine;

public class ListItemDataRankingClass : ListItemDataBaseClass {
	public int Id;
	public string Uid;
	public string ThumbnailUrl;
	public string Label;
	public int Score;
	public bool IsPlayer;
	public bool HasAddButton;

	/// <summary>
	/// Callers that omit inHasAddButton get no add button.
	/// </summary>
	public ListItemDataRankingClass(int inId, string inUid, string inThumbnailUrl, string inLabel, int inScore, bool inIsPlayer, bool inHasAddButton = false) {
		Id = inId;
		Uid = inUid;
		ThumbnailUrl = inThumbnailUrl;
		Label = inLabel;
		Score = inScore;
		IsPlayer = inIsPlayer;
		HasAddButton = inHasAddButton;
	}
}
