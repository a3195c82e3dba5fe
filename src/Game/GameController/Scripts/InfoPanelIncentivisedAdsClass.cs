/*
 * An info panel offering pearls for watching videos; tapping runs the base trigger, then asks the
 * ads manager to try to show a reward video.
 */
using UnityEngine;
using lib.locale;
using AssetBundles;

public class InfoPanelIncentivisedAdsClass : InfoPanelClass
{
	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconIncentivisedAds", false); } }

	protected override string PanelTitleText { get { return Loc.T("Earn Pearls", "IDS_INFO_PANEL_EARN_PEARLS"); } }

	protected override string PanelDescriptionText { get { return Loc.T("Watch videos", "IDS_INFO_PANEL_EARN_PEARLS_DESCRIPTION"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		AdsManager.Obj.TryShowRewardVideo();
	}
}
