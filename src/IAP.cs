using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's wrapper over the store's billing: asks for the hammer packs once at start-up,
/// hands their texts to the store items, and turns a paid purchase into hammers.
/// </summary>
public static class IAP
{
	// =============================================
	// Data
	// =============================================
	#region Data
	public class Data
	{
		public string Description;
		public string CallToAction;
	}
	#endregion

	// =============================================
	// Constants
	// =============================================
	#region Constants
	/// <summary>
	/// The packs PanelStore sells, in store item order.
	/// </summary>
	public static string[] expectedSKUs = new string[]
	{
		"com.welderix.globber.hammer1",
		"com.welderix.globber.hammer2",
		"com.welderix.globber.hammer3"
	};

	/// <summary>
	/// Hammers in each pack, by index of expectedSKUs.
	/// </summary>
	private static readonly int[] PACK_HAMMERS = new int[] { 5, 15, 40 };
	#endregion

	// =============================================
	// Events
	// =============================================
	#region Events
	/// <summary>
	/// Raised once the products are known.
	/// </summary>
	public static event Action InitializeIAP;
	#endregion

	// =============================================
	// Private Variables
	// =============================================
	#region Private Variables
	private static bool _available = false;
	private static Dictionary<string, Data> _products = new Dictionary<string, Data>();
	#endregion

	// =============================================
	// Properties
	// =============================================
	#region Properties
	public static bool IAPAvailable { get { return _available; } }
	#endregion

	// =============================================
	// Public Functions
	// =============================================
	#region Public Functions
	public static void InitIAP()
	{
		_available = false;
		_products.Clear();

		if (!Billing.IsAvailable())
		{
			Debug.Log("IAP: billing unavailable");
			return;
		}

		Billing.RequestProducts(expectedSKUs, OnProducts);
	}

	public static void ReinitIAP()
	{
		InitIAP();
	}

	public static void ShutdownIAP()
	{
		_available = false;
		_products.Clear();
	}

	public static Data GetIAPDataForID(string sku)
	{
		Data data;
		return _products.TryGetValue(sku, out data) ? data : null;
	}

	public static void PurchaseIAP(string sku)
	{
		if (!_available || GetIAPDataForID(sku) == null)
		{
			Debug.Log("IAP: cannot purchase " + sku);
			UIManager.Instance.ShowPopup("PopupStoreFailure");
			return;
		}

		Billing.Purchase(sku, OnPurchase);
	}
	#endregion

	// =============================================
	// Billing Answers
	// =============================================
	#region Billing Answers
	private static void OnProducts(List<Billing.Product> products)
	{
		_products.Clear();
		foreach (Billing.Product p in products)
		{
			int index = Array.IndexOf(expectedSKUs, p.Id);
			Data data = new Data();
			data.Description = PACK_HAMMERS[index] + " Hammers";
			data.CallToAction = p.Price;
			_products[p.Id] = data;
		}

		_available = true;
		if (InitializeIAP != null)
		{
			InitializeIAP();
		}
	}

	private static void OnPurchase(string sku, bool paid)
	{
		if (!paid)
		{
			Debug.Log("IAP: purchase refused: " + sku);
			UIManager.Instance.ShowPopup("PopupStoreFailure");
			return;
		}

		int index = Array.IndexOf(expectedSKUs, sku);
		Debug.Log("IAP: purchase paid: " + sku);

		PlayerSaveData save = GameManager.Instance.SaveData;
		save.Retries += PACK_HAMMERS[index];
		save.DisableAds = true;
		save.SaveToFile();
		UIManager.Instance.UpdateRetries();
	}
	#endregion
}
