/*
 * Runs in-app purchases through Unity IAP. Awake registers every entry of iaps with the store
 * builder under its playStoreID, builds a receipt validator and starts initialization. The store
 * controller returned in OnInitialized then backs the price, name and description lookups and
 * allows purchases. InitiatePurchase starts only one purchase at a time, guarded by isPurchasing,
 * which ProcessPurchase or OnPurchaseFailed clears. ProcessPurchase validates the receipt, matches
 * the product id to grant loot boxes, ad removal or plane unlocks, logs analytics, then notifies
 * registered listeners and the store UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPController : MonoBehaviour, IStoreListener
{
	// ------------------------ STRUCTS ------------------------
	// ------------- PRIVATE
	// ------------- PUBLIC

	// ------------------------ FIELDS ------------------------
	// ------------- PRIVATE
	private static IAPController instance;
	/// <summary>
	/// Null until OnInitialized runs. The lookup methods and InitiatePurchase check it and fall
	/// back to placeholder text or do nothing.
	/// </summary>
	private IStoreController storeController;
	/// <summary>
	/// True from InitiatePurchase until ProcessPurchase or OnPurchaseFailed, so a second purchase
	/// request made meanwhile is ignored.
	/// </summary>
	private bool isPurchasing;
	/// <summary>
	/// Created by Awake or by AddPurchaseFinishedListener, whichever runs first, so listeners can
	/// register before Awake.
	/// </summary>
	private List<IPurchaseFinishedListener> purchaseFinishedListeners;
	/// <summary>
	/// Checks each receipt in ProcessPurchase before anything is granted.
	/// </summary>
	private CrossPlatformValidator validator;
	// ------------- PUBLIC
	public UILootboxController lootboxController;
	/// <summary>
	/// Answers availability questions for plane products and applies plane unlocks after a
	/// purchase.
	/// </summary>
	public PlaneUnlockManager planeUnlockManager;
	/// <summary>
	/// Passed to the Google Play configuration before any product is added to the builder.
	/// </summary>
	public string GooglePlayPublicKey;
	/// <summary>
	/// Indexed by the integer value of IAPType. Each entry supplies the store ids and the product
	/// type.
	/// </summary>
	[HideInInspector]
	public IAP[] iaps;

	// ------------------------ PROPERTIES ------------------------
	// ------------- PRIVATE
	// ------------- PUBLIC
	public static IAPController Instance
	{
		get
		{
			// Falls back to a scene search when Awake has not yet set instance. The result is null
			// if the scene has no IAPController.
			if (instance == null)
			{
				instance = FindObjectOfType<IAPController>();
			}

			return instance;
		}
	}

	// ------------------------ PUBLIC METHODS ------------------------
	// ------------- PRIVATE
	// Use this for initialization
	void Awake() 
	{ 
		// Set directly so Instance needs no scene search once this object has woken.
		instance = this;

		// A list already created by an earlier AddPurchaseFinishedListener call is kept, not
		// replaced.
		if (purchaseFinishedListeners == null)
		{
			purchaseFinishedListeners = new List<IPurchaseFinishedListener>();
		}

		var module = StandardPurchasingModule.Instance();

		var builder = ConfigurationBuilder.Instance(module);

		builder.Configure<IGooglePlayConfiguration>().SetPublicKey(GooglePlayPublicKey);

		// Products are registered only under playStoreID, each with its entry's product type.
		// Their order here is the order the lookups below index into.
		for (int i = 0; i < iaps.Length; i++)
		{
			string iapID = string.Empty;

			iapID = iaps[i].playStoreID;

			builder.AddProduct(iapID, iaps[i].type);
		}

		// Built before Initialize so it exists before any ProcessPurchase callback can arrive.
		validator = new CrossPlatformValidator (GooglePlayTangle.Data (), AppleTangle.Data (), Application.bundleIdentifier);

		// Asynchronous: the store answers through OnInitialized or OnInitializeFailed, so the
		// lookups return placeholders until then.
		UnityPurchasing.Initialize(this, builder);
	}

	// ---------------------------------------
	// RestorePurchases
	// ---------------------------------------
	public void RestorePurchases() 
	{

	}

	// ---------------------------------------
	// AddPurchaseFinishedListener
	// Adds a new listener for a finished purchase
	// ---------------------------------------
	public void AddPurchaseFinishedListener(IPurchaseFinishedListener _listener) 
	{
		if(purchaseFinishedListeners == null)
		{
			purchaseFinishedListeners = new List<IPurchaseFinishedListener>();
		}

		// Duplicates are not filtered, so a listener added twice is notified twice per purchase.
		purchaseFinishedListeners.Add (_listener);
	}

	// ---------------------------------------
	// GetPriceString
	// Gets the price of an IAP
	// ---------------------------------------
	public string GetPriceString(IAPType _iap) 
	{
		// Placeholder shown until the store has initialized.
		string ret = "$--";

		if(storeController != null)
		{
			// Indexes the store's product list by the enum value. For example, IAPType value 3
			// reads products.all[3], so this relies on the products being ordered like IAPType.
			ret = storeController.products.all[(int)_iap].metadata.localizedPriceString;
		}

		return ret;
	}

	// ---------------------------------------
	// GetNameString
	// Gets the name of an IAP
	// ---------------------------------------
	public string GetNameString(IAPType _iap) 
	{
		// Placeholder shown until the store has initialized.
		string ret = "Not Available";

		if(storeController != null)
		{
			ret = storeController.products.all[(int)_iap].metadata.localizedTitle;
		}
		
		return ret;
	}

	// ---------------------------------------
	// GetDescriptionString
	// Gets the description string of an IAP
	// ---------------------------------------
	public string GetDescriptionString(IAPType _iap) 
	{
		if(storeController != null)
		{
			// Uses the same enum-to-product index as GetPriceString. Before initialization the
			// description is empty.
			return storeController.products.all[(int)_iap].metadata.localizedDescription;
		}

		return string.Empty;
	}

	// ---------------------------------------
	// IsIAPAvailable
	// Checks if an IAP option is available
	// ---------------------------------------
	public bool IsIAPAvailable(IAPType _type)
	{
		// Consumables can always be bought again, so only non-consumables are checked against what
		// the player already owns.
		if(iaps[(int)_type].type == UnityEngine.Purchasing.ProductType.Consumable)
		{
			return true;
		}

		// For one-off products, available means not yet owned: ad removal not bought, or the plane
		// still totally locked.
		if (_type == IAPType.RemoveAds)
		{
			return !AdsManager.Instance.HaveNoAdsBeenPurchased();
		}
		else if(_type == IAPType.BristolUnlock)
		{
			return planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.BRISTOL);
		}
		else if(_type == IAPType.PupUnlock)
		{
			return planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.SOPWITH_PUP);
		}
		else if(_type == IAPType.NieuportUnlock)
		{
			return planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.NIEUPORT_17);
		}
		else if(_type == IAPType.TriplaneUnlock)
		{
			return planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.SOPWITH_TRIPLANE);
		}
		else if(_type == IAPType.AlbatrosIUnlock)
		{
			return planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.ALBATROS_I);
		}
		else if(_type == IAPType.AlbatrosIIUnlock)
		{
			return planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.ALBATROS_II);
		}
		else if(_type == IAPType.AlbatrosIIIUnlock)
		{
			return planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.ALBATROS_III);
		}
		else if(_type == IAPType.HalberstadtUnlock)
		{
			return planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.HALBERSTADT_D_II);
		}
		else if(_type == IAPType.Combo)
		{
			bool ret = false;

			// Combo stays available while any one of its parts is unowned. Once ret is true, ||
			// skips the remaining IsPlaneTotallyLocked calls.
			ret = !AdsManager.Instance.HaveNoAdsBeenPurchased();
			ret = ret || planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.BRISTOL);
			ret = ret || planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.SOPWITH_PUP);
			ret = ret || planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.NIEUPORT_17);
			ret = ret || planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.SOPWITH_TRIPLANE);
			ret = ret || planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.ALBATROS_I);
			ret = ret || planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.ALBATROS_II);
			ret = ret || planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.ALBATROS_III);
			ret = ret || planeUnlockManager.IsPlaneTotallyLocked(PlaneModelType.HALBERSTADT_D_II);

			return ret;
		}

		// Any other non-consumable type is reported unavailable.
		return false;
	}

	// ---------------------------------------
	// GetID
	// Gets an IAP id from type
	// ---------------------------------------
	public string GetID(IAPType _iap) 
	{
		// Returns the Google Play id on every platform, matching how Awake registers the products.
		return iaps[(int)_iap].playStoreID;
	}

	// ---------------------------------------
	// InitiatePurchase
	// Kick off an IAP!
	// ---------------------------------------
	public void InitiatePurchase(string _id)
	{
		// Ignored, with no feedback, while another purchase is pending or before the store has
		// initialized.
		if (!isPurchasing && storeController != null)
		{
			isPurchasing = true;
			// The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
			storeController.InitiatePurchase(_id);
		}
	}
	
	// --------- STORE LISTENER --------
	// ---------------------------------------
	// OnInitialized
	// ---------------------------------------
	public void OnInitialized(IStoreController _storeController, IExtensionProvider _extensions) 
	{
		// From here on, the lookups return store metadata and purchases are allowed.
		storeController = _storeController;
	}
	
	// ---------------------------------------
	// OnInitializeFailed
	// ---------------------------------------
	public void OnInitializeFailed(InitializationFailureReason _reason) 
	{
		// storeController stays null, so prices keep their placeholders and purchases stay
		// blocked.
		Debug.LogWarning("Purchasing failed to initialize: " + _reason);
	}
	
	// ---------------------------------------
	// ProcessPurchase
	// This is called when an IAP has been approved.
	// This is what we'll use to give the user thier
	// IAP Items!
	// ---------------------------------------
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e) 
	{
		// A receipt that fails validation is completed without granting anything or notifying
		// listeners. isPurchasing is still cleared so the player can buy again.
		try 
		{
			var result = validator.Validate(_e.purchasedProduct.receipt);
		}
		catch (IAPSecurityException) 
		{
			isPurchasing = false;
			return PurchaseProcessingResult.Complete;
		}

		// purchasedIAPType stays COUNT unless a loot-box branch matches, and it is read only for
		// loot-box purchases.
		bool isLootBoxPurchase = false;
		IAPType purchasedIAPType = IAPType.COUNT;

		// Each branch accepts either the Google Play or the App Store id, and the first match
		// wins. An unmatched id grants nothing but still completes below.
		if (_e.purchasedProduct.definition.id == iaps[(int)IAPType.LootBoxTier1].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.LootBoxTier1].appStoreID)
		{
			// For example, Tier1 adds 2 boxes, the count given by GetAmountOfLootBoxRewards.
			lootboxController.AddLootBox(GetAmountOfLootBoxRewards(IAPType.LootBoxTier1));
			isLootBoxPurchase = true;
			purchasedIAPType = IAPType.LootBoxTier1;
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.LootBoxTier2].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.LootBoxTier2].appStoreID)
		{
			lootboxController.AddLootBox(GetAmountOfLootBoxRewards(IAPType.LootBoxTier2));
			isLootBoxPurchase = true;
			purchasedIAPType = IAPType.LootBoxTier2;
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.LootBoxTier3].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.LootBoxTier3].appStoreID)
		{
			lootboxController.AddLootBox(GetAmountOfLootBoxRewards(IAPType.LootBoxTier3));
			isLootBoxPurchase = true;
			purchasedIAPType = IAPType.LootBoxTier3;
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.LootBoxTier4].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.LootBoxTier4].appStoreID)
		{
			lootboxController.AddLootBox(GetAmountOfLootBoxRewards(IAPType.LootBoxTier4));
			isLootBoxPurchase = true;
			purchasedIAPType = IAPType.LootBoxTier4;
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.RemoveAds].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.RemoveAds].appStoreID)
		{
			AdsManager.Instance.NoAdsPurchased();

			GoogleAnalyticsV4.instance.LogEvent("Remove Ads Purchased", "Missions Completed", MissionStatsManager.Instance.GetTotalMissionsWon () + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Remove Ads Purchased", "Missions Attempted", MissionStatsManager.Instance.GetTotalMissionsAttempted() + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Remove Ads Purchased", "Pilot Level", ExperienceManager.Instance.currentPlayerLevel + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Remove Ads Purchased", "Ads Seen", GameSettings.Instance.AdsSeenCount + string.Empty, 0);

			// The call_to_action pref is logged and then deleted, so it is attributed to one
			// purchase only.
			if (PlayerPrefs.HasKey ("call_to_action"))
			{
				GoogleAnalyticsV4.instance.LogEvent ("Remove Ads Purchased", "Call to Action", PlayerPrefs.GetString ("call_to_action"), 0);
				PlayerPrefs.DeleteKey ("call_to_action");
			}
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.BristolUnlock].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.BristolUnlock].appStoreID)
		{
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.BRISTOL);
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.PupUnlock].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.PupUnlock].appStoreID)
		{
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.SOPWITH_PUP);
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.NieuportUnlock].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.NieuportUnlock].appStoreID)
		{
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.NIEUPORT_17);
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.TriplaneUnlock].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.TriplaneUnlock].appStoreID)
		{
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.SOPWITH_TRIPLANE);
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.AlbatrosIUnlock].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.AlbatrosIUnlock].appStoreID)
		{
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.ALBATROS_I);
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.AlbatrosIIUnlock].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.AlbatrosIIUnlock].appStoreID)
		{
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.ALBATROS_II);
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.AlbatrosIIIUnlock].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.AlbatrosIIIUnlock].appStoreID)
		{
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.ALBATROS_III);
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.HalberstadtUnlock].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.HalberstadtUnlock].appStoreID)
		{
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.HALBERSTADT_D_II);
		}
		else if(_e.purchasedProduct.definition.id == iaps[(int)IAPType.Combo].playStoreID || _e.purchasedProduct.definition.id == iaps[(int)IAPType.Combo].appStoreID)
		{
			// Combo grants ad removal, all eight plane unlocks and 20 loot boxes. Because
			// isLootBoxPurchase stays false, its boxes skip the loot-box analytics and
			// LootboxBoughtCount.
			AdsManager.Instance.NoAdsPurchased();
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.BRISTOL);
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.SOPWITH_PUP);
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.NIEUPORT_17);
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.SOPWITH_TRIPLANE);
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.ALBATROS_I);
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.ALBATROS_II);
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.ALBATROS_III);
			planeUnlockManager.UnlockPlaneFromIAP(PlaneModelType.HALBERSTADT_D_II);

			lootboxController.AddLootBox(GetAmountOfLootBoxRewards(IAPType.Combo));

			GoogleAnalyticsV4.instance.LogEvent("Combo Purchased", "Missions Completed", MissionStatsManager.Instance.GetTotalMissionsWon () + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Combo Purchased", "Missions Attempted", MissionStatsManager.Instance.GetTotalMissionsAttempted() + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Combo Purchased", "Pilot Level", ExperienceManager.Instance.currentPlayerLevel + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Combo Purchased", "Ads Seen", GameSettings.Instance.AdsSeenCount + string.Empty, 0);

			if (PlayerPrefs.HasKey ("call_to_action"))
			{
				GoogleAnalyticsV4.instance.LogEvent ("Combo Purchased", "Call to Action", PlayerPrefs.GetString ("call_to_action"), 0);
				PlayerPrefs.DeleteKey ("call_to_action");
			}
		}

		// Only the four loot-box tier branches reach this block.
		if(isLootBoxPurchase && GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.LogEvent("Loot Boxes Purchased", "Missions Completed", MissionStatsManager.Instance.GetTotalMissionsWon () + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Loot Boxes Purchased", "Missions Attempted", MissionStatsManager.Instance.GetTotalMissionsAttempted() + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Loot Boxes Purchased", "Pilot Level", ExperienceManager.Instance.currentPlayerLevel + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Loot Boxes Purchased", "Loot Box Package", purchasedIAPType.ToString(), 0);
			GoogleAnalyticsV4.instance.LogEvent("Loot Boxes Purchased", "Loot Boxes Owned", GameSettings.Instance.LootboxCount + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Loot Boxes Purchased", "Loot Boxes Opened", GameSettings.Instance.LootboxOpenedCount + string.Empty, 0);
			GoogleAnalyticsV4.instance.LogEvent("Loot Boxes Purchased", "Loot Boxes Bought", GameSettings.Instance.LootboxBoughtCount + string.Empty, 0);

			if (PlayerPrefs.HasKey ("call_to_action"))
			{
				GoogleAnalyticsV4.instance.LogEvent ("Loot Boxes Purchased", "Call to Action", PlayerPrefs.GetString ("call_to_action"), 0);
				PlayerPrefs.DeleteKey ("call_to_action");
			}

			// Added after logging, so the logged bought count excludes this purchase. For example,
			// a Tier3 purchase raises the count by 15.
			GameSettings.Instance.LootboxBoughtCount += GetAmountOfLootBoxRewards(purchasedIAPType);
		}
		
		// Listeners hear success for every purchase that passed validation, including ids that
		// matched no branch.
		for (int i = 0; i < purchaseFinishedListeners.Count; i++) 
		{
			purchaseFinishedListeners[i].OnPurchaseFinished(true);
		}
		
		UIStoreController.Instance.ShowPurchaseComplete();
		isPurchasing = false;
		// Complete tells the store the reward has been granted, so the purchase is not delivered
		// again.
		return PurchaseProcessingResult.Complete;
	}
	
	// ---------------------------------------
	// OnPurchaseFailed
	// Uh-oh...
	// ---------------------------------------
	public void OnPurchaseFailed(Product _item, PurchaseFailureReason _r) 
	{	
		// Listeners get false and the purchase-complete UI is not shown. Clearing isPurchasing
		// lets the player try again.
		for (int i = 0; i < purchaseFinishedListeners.Count; i++) 
		{
			purchaseFinishedListeners[i].OnPurchaseFinished(false);
		}
		
		isPurchasing = false;
	}
	
	// ---------------------------------------
	// OnDeferred
	// ---------------------------------------
	public void OnDeferred(Product _product) 
	{
	}
	
	// ---------------------------------------
	// OnPurchasesRestored
	// ---------------------------------------
	public void OnPurchasesRestored(bool _successFlag) 
	{
	}
	// ------------- PROTECTED

	// ------------- UNITY OVERRIDES

	// ---------------------------------------------------------------------
	// GetAmountOfLootBoxRewards
	// Gets the number of loot boxes from a IAP Item
	// ---------------------------------------------------------------------
	public int GetAmountOfLootBoxRewards(IAPType _IAPType)
	{
		// Fixed box counts per package: 2, 7, 15 and 50 for the tiers and 20 for Combo. Plane and
		// ad products return 0.
		if (_IAPType == IAPType.LootBoxTier1) 
		{
			return 2;
		}
		else if (_IAPType == IAPType.LootBoxTier2) 
		{
			return 7;
		}
		else if (_IAPType == IAPType.LootBoxTier3) 
		{
			return 15;
		}
		else if (_IAPType == IAPType.LootBoxTier4) 
		{
			return 50;
		}
		else if (_IAPType == IAPType.Combo) 
		{
			return 20;
		}

		return 0;
	}
}
