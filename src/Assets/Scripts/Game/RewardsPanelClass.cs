/*
 * Shows the dragon-point and pearl rewards from a JSON node as "+n" labels. SetAlpha fades both
 * icons and their labels together.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using AssetBundles;

public class RewardsPanelClass : MonoBehaviour 
{
	// ==========================
	// Member Variables
	// ==========================
	[SerializeField] protected Image _rewardDragon;
	[SerializeField] protected Image _rewardPearl;

	// ==========================
	// Public Functions
	// ==========================
	public void Initialise(JSONNode inRewardsData = null)
	{
	}

	public void UpdateRewardIcons(JSONNode inRewardsData)
	{
		// The cast to object makes this a plain reference check, bypassing any == overload on
		// JSONNode.
		if ((object)inRewardsData != null)
		{
			// A missing key or a value of 0 or less leaves the icon as it was; this method never
			// hides an icon.
			if (inRewardsData.ContainsKey("d_points") && inRewardsData["d_points"].AsInt > 0)
			{
				_rewardDragon.gameObject.SetActive(true);
				_rewardDragon.GetComponentInChildren<Text>().text = "+" + (string)inRewardsData["d_points"];
			}
			if (inRewardsData.ContainsKey("pearls") && inRewardsData["pearls"].AsInt > 0)
			{
				_rewardPearl.gameObject.SetActive(true);
				_rewardPearl.GetComponentInChildren<Text>().text = "+" + (string)inRewardsData["pearls"];
			}
		}
	}

	public void SetAlpha(float value)
	{
		// Both images take the dragon image's RGB with the new alpha, and both labels take the
		// dragon label's RGB. For example, 0.5 half-fades all four.
		Color newCol = _rewardDragon.color;
		newCol.a = value;
		_rewardDragon.color = newCol;
		_rewardPearl.color = newCol;

		newCol = _rewardDragon.GetComponentInChildren<Text>().color;
		newCol.a = value;
		_rewardDragon.GetComponentInChildren<Text>().color = newCol;
		_rewardPearl.GetComponentInChildren<Text>().color = newCol;
	}
}
