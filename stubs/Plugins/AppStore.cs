// Stands in for the app store's billing service (Google Play billing behind the game's IAP class): the store opens
// with the products asked for, but no payment is ever completed, unless a test's own PayNextPurchaseForTest()
// lets the next purchase through with a receipt.
using System;
using System.Collections.Generic;

public static class AppStore
{
	private static List<string> _productIds = new List<string>();
	private static bool _payNext;
	private static int _receiptCount;

	public static void Initialise(IEnumerable<string> inProductIds, Action<bool, string> inDone)
	{
		_productIds = new List<string>(inProductIds);
		if (inDone != null)
		{
			// Reports success at once for any product list, unlike Google Play billing, whose
			// connection can fail.
			inDone(true, null);
		}
	}

	public static bool HasProduct(string inProductId)
	{
		return _productIds.Contains(inProductId);
	}

	public static void Purchase(string inProductId, Action<bool, string> inDone)
	{
		bool paid = _payNext;
		_payNext = false;
		if (inDone == null)
		{
			return;
		}
		if (paid)
		{
			_receiptCount++;
			inDone(true, "receipt-" + inProductId + "-" + _receiptCount);
		}
		else
		{
			inDone(false, "Payment not completed");
		}
	}

	// Test hook: the next purchase is paid.
	public static void PayNextPurchaseForTest()
	{
		_payNext = true;
	}
}
