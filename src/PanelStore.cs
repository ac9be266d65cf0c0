/*
 * Runs the store panel. Enable shows the current level and retries, starts a timed analytics event
 * and runs DelayedEnable. That coroutine plays the entry animation, fades in the ad offer unless
 * ads are disabled, and after half a second shows the menu and store items. Disable cancels any
 * pending entry and runs DelayedDisable, which hides these objects, plays the exit animation and
 * after half a second deactivates the panel and its animation. Each StoreItem forwards its button
 * to PurchaseItem, which starts a video offer or an in-app purchase and logs the attempt.
 */
using UnityEngine;
using SmoothMoves;
using System.Collections;
using System.Collections.Generic;

public class PanelStore : MonoBehaviour
{
	// =============================================
	// Public Enums
	// =============================================
	#region Public Enums
	public enum ItemType { RETRIES_AD = 0, RETRIES_SMALL, RETRIES_MEDIUM, RETRIES_LARGE, RETRIES_XLARGE }
	#endregion
	
	// =============================================
	// Public Variables
	// =============================================
	#region Public Variables
	public BoneAnimation animBase;
	
	public UILabel labelLevel;
	public UILabel labelRetries;
	public UISprite spriteMenu;
	public StoreItem[] storeItems;

	public GameObject staticObjects;
	public GameObject staticMenuObjects;
	public GameObject storeObjects;
	public GameObject adObjects;
	#endregion
	
	// =============================================
	// Private Variables
	// =============================================
	bool isDeathStore = false;	// True when ad in death panel is needed
	
	// =============================================
	// Public Functions
	// =============================================
	#region Public Functions
	public void Enable(bool bDeathStore = false)
	{
		isDeathStore = bDeathStore;

		animBase.enabled = true;
		animBase.mRenderer.enabled = true;

		// Show
		gameObject.SetActive(true);
		// Hidden first so that they appear only after DelayedEnable's half-second delay.
		storeObjects.SetActive(false);
		staticObjects.SetActive(false);
		
		// Play UI states
		labelLevel.text = "Level " + GameManager.Instance.SaveData.Level.ToString();
		labelRetries.text = "x " + GameManager.Instance.SaveData.Retries.ToString();

		AnalyticsManager.LogTimedEvent("Store Viewed");

		// Started by name; Disable stops it, so a pending delayed activation cannot show items
		// again during the exit.
		StartCoroutine("DelayedEnable");
	}

	IEnumerator DelayedEnable()
	{
        // Start store entry with delay
        animBase.Play("Store_Entry");

		// Activate ads
		if (!GameManager.Instance.SaveData.DisableAds)
		{
			adObjects.SetActive(true);
			adObjects.GetComponent<UITweener>().Play(true);
		}

		yield return new WaitForSeconds(0.5f);
        if (!isDeathStore)
		    staticObjects.SetActive(true);
		staticMenuObjects.SetActive(true);
		storeObjects.SetActive(true);
	}
	
	public void Disable()
	{
		StopAllCoroutines();
		StartCoroutine("DelayedDisable");
	}

	IEnumerator DelayedDisable()
	{
		// Deactivate Ad
		if (!GameManager.Instance.SaveData.DisableAds)
		{
			adObjects.GetComponent<UITweener>().Play(false);
		}

        if (!isDeathStore)
            staticObjects.SetActive(false);
        staticMenuObjects.SetActive(false);
		storeObjects.SetActive(false);

		animBase.Play("Store_Exit");

		yield return new WaitForSeconds(0.5f);

		// Play UI states
        gameObject.SetActive(false);

		animBase.enabled = false;
		animBase.mRenderer.enabled = false;

		AnalyticsManager.EndTimedEvent("Store Viewed");
	}

	public void InitializeIAP()
	{
		string[] skus = IAP.expectedSKUs;
		// Stops at the shorter of the two arrays; items beyond that keep their existing labels and
		// no store reference.
		for (int i = 0; i < skus.Length && i < storeItems.Length; ++i)
		{
			// StoreItem.Initialize ignores null data and leaves that item's labels and store
			// reference unset.
			storeItems[i].Initialize(this, IAP.GetIAPDataForID(skus[i]));
		}
	}
	#endregion
	
	// =============================================
	// Events
	// =============================================
	#region Events
	public void OnButton_Press_01()
	{
		animBase.Play("Static_01_On");
	}
	
	public void OnButton_Press_02()
	{
		animBase.Play("Static_02_On");
	}
	
	public void OnButton_Press_03()
	{
		animBase.Play("Static_03_On");
	}
	
	public void OnButton_Press_04()
	{
		animBase.Play("Static_04_On");
	}
	
	public void OnButton_Release_01()
	{
		animBase.Play("Static_01_Off");
	}
	
	public void OnButton_Release_02()
	{
		animBase.Play("Static_02_Off");
	}
	
	public void OnButton_Release_03()
	{
		animBase.Play("Static_03_Off");
	}
	
	public void OnButton_Release_04()
	{
		animBase.Play("Static_04_Off");
	}
	
	public void OnButton_Menu_Press()
	{
		// The menu sprite turns black while pressed and white again on release.
		spriteMenu.color = Color.black;
	}
	
	public void OnButton_Menu_Release()
	{
		spriteMenu.color = Color.white;
	}

	public void PurchaseItem(ItemType item)
	{
		// Stays empty on the default branch, so an invalid item is still logged, with an empty
		// Item value.
		string purchasedItem = string.Empty;

		switch (item)
		{
		case ItemType.RETRIES_AD:
			purchasedItem = "Video Offer";
			AdManager.ShowAd_AdColonyVideoOffer(true, true);
			break;
		case ItemType.RETRIES_SMALL:
            purchasedItem = "com.welderix.globber.hammer1";
            IAP.PurchaseIAP(purchasedItem);
			break;
		case ItemType.RETRIES_MEDIUM:
            purchasedItem = "com.welderix.globber.hammer2";
            IAP.PurchaseIAP(purchasedItem);
			break;
		case ItemType.RETRIES_LARGE:
            purchasedItem = "com.welderix.globber.hammer3";
            IAP.PurchaseIAP(purchasedItem);
			break;
		default:
			Debug.Log("Item Invalid!");
			UIManager.Instance.ShowPopup("PopupStoreFailure", null);
			break;
		}

		Dictionary<string, string> analytics = new Dictionary<string, string>();
		analytics.Add("Item", purchasedItem);
		AnalyticsManager.LogEventParameters("Store Purchase Attempt", analytics);
	}

	public void UpdateRetries()
	{
		labelRetries.text = "x" + GameManager.Instance.SaveData.Retries;

		// Deactivate Ad
		if (!GameManager.Instance.SaveData.DisableAds)
		{
			// Hides the ad offer once the retries change, unless ads are disabled.
			adObjects.GetComponent<UITweener>().Play(false);
		}
	}
	#endregion

	void OnDestroy()
	{
		// Clean up analytics
		if (gameObject.activeSelf)
		{
			AnalyticsManager.EndTimedEvent("Store Viewed");
		}
	}
}
