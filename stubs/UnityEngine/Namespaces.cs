// Stands in for Unity IAP (UnityEngine.Purchasing) and Unity Ads (UnityEngine.Advertisements): the game only imports these namespaces, so they are empty.
namespace UnityEngine.Purchasing
{
	internal class PurchasingNamespace
	{
	}
}

namespace UnityEngine.Advertisements
{
	internal class AdvertisementsNamespace
	{
	}
}
