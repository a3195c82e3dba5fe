/*
 * Shows the pearl purchase list and leaves the screen when the list raises ExitStore. Each
 * activation subscribes to that event and checks all products, and the back button unsubscribes
 * before going back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

using lib.locale;

public class ScreenShopGetPearlsClass : ScreenPanelListClass
{
	public Text _footerLabel;
	private ListControlGetPearlsClass _listCollectionPearls;

	public override void SetActive (bool inActive)
	{
		base.SetActive (inActive);
		
		if (inActive) {
			_listCollectionPearls = (ListControlGetPearlsClass)ListCollection;
			_listCollectionPearls.ExitStore += ExitStoreHandler;
			_listCollectionPearls.CheckAllProducts();
		}
	}
	
	private void ExitStoreHandler (object o, EventArgs e)
	{
		BackButtonTriggeredHandler ();
	}

	protected override void Initialise ()
	{
		_headerTitle = Loc.T("Pearls", "IDS_SHOP_GET_PEARLS_HEADER", null);

		base.Initialise ();
		
		_footerLabel.text = Loc.T("Any purchase will remove ads.", "IDS_SHOP_PEARLS_LABEL_FOOTER", null);
	}

	protected override IEnumerator RefreshListItems (float inDelayTime)
	{
		// Waits for _initialDelay rather than inDelayTime, then lets the list show itself.
		yield return new WaitForSeconds(_initialDelay);
		
		ListCollection.ShowList (CONSTANTDELAY);
	}
	
	public override void BackButtonTriggeredHandler ()
	{
		// Unsubscribes first, because each SetActive(true) adds the handler again.
		_listCollectionPearls.ExitStore -= ExitStoreHandler;
		
		base.BackButtonTriggeredHandler ();
	}
}
