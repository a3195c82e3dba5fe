/*
 * Opens the in-app store once. StartStore gathers the in-app purchase items from the pearls data
 * and asks AppStore to start with their ids. On success it keeps a ProductClass for each id the
 * store reports and raises StoreOpenEvent. A failed start records the message, leaves the store
 * closed and allows another try; calls made while starting or after success do nothing. Obj is set
 * only through Initialise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using lib.inGameStore;

public class IAP : MonoBehaviour
{
	public const string PRODUCT_TYPE = "inAppPurchase";

	public static IAP Obj;

	public event Action StoreOpenEvent;

	private List<ProductClass> _products;
	private bool _initialised;
	private bool _starting;
	private bool _storeOpen;
	private string _lastIapErrorMessage;

	public static void Initialise(IAP inObj)
	{
		Obj = inObj;
	}

	public bool IsInitialized()
	{
		return _initialised;
	}

	public bool StoreOpen
	{
		get { return _storeOpen; }
	}

	public List<ProductClass> Products
	{
		get { return _products; }
	}

	public string LastIapErrorMessage
	{
		get { return _lastIapErrorMessage; }
		set { _lastIapErrorMessage = value; }
	}

	public void StartStore(JSONNode inPearlsData)
	{
		if (_starting || _initialised)
		{
			return;
		}

		List<string> productIds = new List<string>();
		List<JSONNode> productData = new List<JSONNode>();
		// The data is read as sections of items, and an id that appears twice keeps only its first
		// item.
		for (int i = 0; i < inPearlsData.Count; i++)
		{
			JSONNode section = inPearlsData[i];
			for (int j = 0; j < section.Count; j++)
			{
				JSONNode item = section[j];
				string id = item["id"].Value;
				if (item["type"].Value == PRODUCT_TYPE && !string.IsNullOrEmpty(id) && !productIds.Contains(id))
				{
					productIds.Add(id);
					productData.Add(item);
				}
			}
		}

		_starting = true;
		AppStore.Initialise(productIds, (inSuccess, inMessage) =>
		{
			_starting = false;
			if (!inSuccess)
			{
				_lastIapErrorMessage = inMessage;
				Debug.Log("IAP: the store did not open: " + inMessage);
				return;
			}

			List<ProductClass> products = new List<ProductClass>();
			foreach (JSONNode item in productData)
			{
				string id = item["id"].Value;
				if (AppStore.HasProduct(id))
				{
					products.Add(new ProductClass(item["index"].AsInt, id, item["desc"].Value, string.Empty, string.Empty, PRODUCT_TYPE));
				}
			}

			// Products keep the data's order and include only ids AppStore knows; the list stays
			// null until the store first opens.
			_products = products;
			_lastIapErrorMessage = null;
			_initialised = true;
			_storeOpen = true;
			Debug.Log("IAP: the store is open with " + products.Count + " products");
			if (StoreOpenEvent != null)
			{
				StoreOpenEvent();
			}
		});
	}
}
