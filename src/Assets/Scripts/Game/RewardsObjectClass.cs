/*
 * One reward tile. SetData fills in the sprite, background, banner, label and sparkle from a
 * rarity, and OnEnable restarts the sparkle animation each time the tile is shown. Only MYSTERY
 * gets the orange background and the sparkle. Only SPECIAL and MYSTERY set a label and banner
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;

public class RewardsObjectClass : MonoBehaviour 
{
	// ==========================
	// Member Variables
	// ==========================
	private static readonly int SPACED_SPARKLE = Animator.StringToHash("SparkleAnimationSpaced");

	[SerializeField] private Image _rewardImage;
	[SerializeField] private Image _rewardBannerImage;
	[SerializeField] private Image _rewardBackgroundImage;
	[SerializeField] private Text _rewardPeriodTypeLabel;
	[SerializeField] private Animator _sparkleEffect;
	
	// ==========================
	// Unity Methods
	// ==========================
	public void OnEnable()
	{
		// The sparkle object is switched off for non-mystery tiles, so the trigger fires only when
		// it is active.
		if (_sparkleEffect != null && _sparkleEffect.isActiveAndEnabled)
		{
			_sparkleEffect.SetTrigger(SPACED_SPARKLE);
		}
	}

	// ==========================
	// Public Functions
	// ==========================
	public void SetData(Sprite inSprite, DailyRewardsRarity inRarity, string inDaysLeft = null)
	{
		_rewardImage.sprite = inSprite;
		// Any rarity except NONE shows the banner.
		_rewardBannerImage.gameObject.SetActive(inRarity != DailyRewardsRarity.NONE);
			
		if (inRarity == DailyRewardsRarity.MYSTERY)
		{
			_rewardBackgroundImage.sprite = AssetBundleManager.LoadSprite("zkassets", "prizeIconOrangeBG", false);
		}
		else
		{
			_rewardBackgroundImage.sprite = AssetBundleManager.LoadSprite("zkassets", "prizeIconBlueBG", false);
		}

		if (_sparkleEffect != null)
		{
			_sparkleEffect.gameObject.SetActive(inRarity == DailyRewardsRarity.MYSTERY);
		}
		
		// Other rarities keep whatever label text and banner sprite the tile already had.
		if (inRarity == DailyRewardsRarity.SPECIAL)
		{
			_rewardPeriodTypeLabel.text = lib.locale.Loc.T("Special", "IDS_SPECIAL_LABEL");
			_rewardBannerImage.sprite = AssetBundleManager.LoadSprite("zkassets", "shop-BlueBanner", false);
		}
		else if (inRarity == DailyRewardsRarity.MYSTERY)
		{
			_rewardPeriodTypeLabel.text = lib.locale.Loc.T("Mystery", "IDS_MYSTERY_LABEL");
			_rewardBannerImage.sprite = AssetBundleManager.LoadSprite("zkassets", "shop-OrangeBanner", false);
		}
	}
}
