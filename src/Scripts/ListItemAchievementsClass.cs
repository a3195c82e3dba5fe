/*
 * Achievement row that shows the name, description and rewards, plus a tick, the real icon and
 * full-opacity rewards only when progress equals 1. Otherwise it shows a locked sprite shared by
 * all rows and rewards at 0.3 alpha. A red dot shows for a just-unlocked achievement; the flag is
 * cleared on display and the dot is hidden again when the row is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using lib.locale;
using AssetBundles;

public class ListItemAchievementsClass : ListItemBaseClass {
	[SerializeField]
	private Image _achievementImage;
	[SerializeField]
	private Image _tickImage;
	[SerializeField]
	private Image _redDotImage;
	[SerializeField]
	private	Text _nameText;
	[SerializeField]
	private Text _descText;
	
	/// <summary>
	/// Static, so the locked sprite is loaded once by the first row initialised and shared by all
	/// rows.
	/// </summary>
	protected static Sprite _achievementLockedTexture;
	private Sprite _achievementSprite;

	#region Implementation
	public override void Initialise() {
		base.Initialise();
		if(_achievementLockedTexture == null) {
			_achievementLockedTexture = AssetBundleManager.LoadSprite("zkassets", "icon-achievement-locked");
		}
	}

    protected override void OnDisable() {
		if (this.enabled && this._redDotImage.gameObject.activeSelf) {
			this._redDotImage.gameObject.SetActive(false);
		}
		base.OnDisable();
	}

	public override void RunTimeReset() {
		if(Data != null) {
			ListItemDataAchievementClass achievementData = (ListItemDataAchievementClass)Data;
			// Exact compare, so a progress of 0.99 counts as not completed.
			bool isCompleted = achievementData.Progress == 1;

			_nameText.text = achievementData.Name;
			_descText.text = achievementData.Description;
			_rewardsPanel.UpdateRewardIcons(achievementData.Rewards);

			_tickImage.enabled = isCompleted;
			_rewardsPanel.SetAlpha(isCompleted ? 1 : 0.3f);

			if (achievementData.JustUnlocked) {
				_redDotImage.gameObject.SetActive(achievementData.JustUnlocked);
				achievementData.JustUnlocked = false;
			}

			if(isCompleted) {
				// Loaded once per row and reused on later resets of that row.
				if(_achievementSprite == null) {
                    _achievementSprite = AssetBundleManager.LoadSprite ("zkassets", achievementData.Icon);
				}
				_achievementImage.sprite = _achievementSprite;
			}
			else{
				_achievementImage.sprite = _achievementLockedTexture;
			}
		}
	}
	#endregion
}
