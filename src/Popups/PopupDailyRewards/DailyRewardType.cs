/// <summary>
/// Names the kinds of daily reward, and separately three rarity values.
/// </summary>
public enum DailyRewardType
{
	INVALID,
	AGILITY_BOOST,
	SPEED_BOOST,
	ALL_BOOST,
	PEARLS,
	GEMS,
	MISSING_KOI,
	MYSTERY_KOI
}

public enum DailyRewardsRarity
{
	NONE,
	SPECIAL,
	MYSTERY
}
