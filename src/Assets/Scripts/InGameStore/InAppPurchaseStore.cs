/*
 * Runs a consumable in-app purchase and credits it once the store answers. BuyConsumable refuses
 * at once, with an alert and the message stored on IAP.Obj, when the IAP object is missing, the
 * store is closed or the product is unknown. Otherwise it asks AppStore to buy, and the callback
 * runs PurchaseComplete as a coroutine on the IAP object. The pearls and user flag to grant travel
 * through PlayerPrefs: SavePearlQuantityAndUserFlagToPlayerPref writes them from a pearls list
 * item, and PurchaseComplete reads and deletes them.
 */
using System.Collections;
using UnityEngine;
using lib.locale;

public static class InAppPurchaseStore
{
	private const string PENDING_PEARL_QUANTITY_KEY = "iapPendingPearlQuantity";
	private const string PENDING_USER_FLAG_KEY = "iapPendingUserFlag";

	public static void BuyConsumable(string inProductId)
	{
		IAP iap = IAP.Obj;
		if (iap == null || !iap.StoreOpen || !AppStore.HasProduct(inProductId))
		{
			string message = Loc.T("In App Purchase data not available. Please try again in a few minutes.", "IDS_IAP_DATA_NOT_AVAILABLE_MESSAGE");
			if (iap != null)
			{
				iap.LastIapErrorMessage = message;
			}
			ShowPurchaseFailedAlert(message);
			return;
		}

		// The lambda captures iap, which the check above has shown to be non-null.
		AppStore.Purchase(inProductId, (inPaid, inAnswer) => iap.StartCoroutine(PurchaseComplete(inProductId, inPaid, inAnswer)));
	}

	private static IEnumerator PurchaseComplete(string inProductId, bool inPaid, string inAnswer)
	{
		// the list item saves the pearl quantity and user flag right after asking the store
		yield return null;

		// A missing key reads as 0, so a paid purchase with nothing saved still counts as paid but
		// grants no pearls and sets no flag.
		int pearlQuantity = PlayerPrefs.HasKey(PENDING_PEARL_QUANTITY_KEY) ? PlayerPrefs.GetInt(PENDING_PEARL_QUANTITY_KEY) : 0;
		int userFlag = PlayerPrefs.HasKey(PENDING_USER_FLAG_KEY) ? PlayerPrefs.GetInt(PENDING_USER_FLAG_KEY) : 0;
		// Both keys are cleared before the paid check, so a failed purchase cannot leave its
		// amounts for a later purchase to grant.
		PlayerPrefs.DeleteKey(PENDING_PEARL_QUANTITY_KEY);
		PlayerPrefs.DeleteKey(PENDING_USER_FLAG_KEY);

		if (!inPaid)
		{
			IAP.Obj.LastIapErrorMessage = inAnswer;
			Debug.Log("IAP: purchase of " + inProductId + " failed: " + inAnswer);
			ShowPurchaseFailedAlert(inAnswer);
			yield break;
		}

		Debug.Log("IAP: purchase of " + inProductId + " paid, " + pearlQuantity + " pearls");
		GameClass game = GameClass.Obj;
		GameDataClass gameData = game.GameData;
		gameData.PremiumCurrency += pearlQuantity;
		// A flag of 0 means the item sets no user flag.
		if (userFlag != 0)
		{
			gameData.SetFlag(true, userFlag);
		}
		game.FlagPayingPlayer = true;
		gameData.StorePurchaseSuccessful();
		game.ServerPhp.ProcessInAppPurchase(inProductId, inAnswer);
	}

	private static void ShowPurchaseFailedAlert(string inMessage)
	{
		AlertManager.ShowAlertOk(inMessage, Loc.T("Purchase failed", "IDS_IAP_PURCHASE_FAILED_TITLE"), AlertClass.Type.ALERT_STOP);
	}

	public static void SavePearlQuantityAndUserFlagToPlayerPref(GameObject inObj)
	{
		ListItemPearlsClass item = inObj.GetComponent<ListItemPearlsClass>();
		PlayerPrefs.SetInt(PENDING_PEARL_QUANTITY_KEY, item.StorePearlQuantity);
		PlayerPrefs.SetInt(PENDING_USER_FLAG_KEY, item.UserFlag);
	}
}
