/// <summary>
/// Lists random koi patterns below the first collector index whose fish collection mask is nonzero,
/// under the Random Koi header, and hides the dragon points box while active.
/// </summary>
public class ScreenShopChooseNormalPatternClass : ScreenShopChoosePatternBaseClass
{
	protected override void Initialise ()
	{
		_headerTitle = lib.locale.Loc.T("Random Koi", "IDS_SHOP_RANDOM_KOI_HEADER", null);
		
		base.Initialise ();
	}
	
	public override void SetActive(bool inActive)
	{
		base.SetActive (inActive);
		
		if (inActive) {
			if (_dragonPointsBox.gameObject.activeSelf) {
				_dragonPointsBox.gameObject.SetActive(false);
			}
		}
	}
	
	protected override bool IsCollectorsPattern()
	{
		return false;
	}

	protected override bool ShouldIncludeInShop(int patternIndex, uint patternMask)
	{
		return (patternMask != 0);
	}
}
