/*
 * Drives one store entry in the UI for a single IAPType, optionally tied to a plane model.
 * RefreshDisplay fills the name, nickname, description and price labels and the stats panels from
 * IAPController, and enables the purchase button only while IsIAPAvailable holds. Init runs on the
 * first refresh: it finds the controller and registers this object as a purchase listener. After
 * that, purchase results and each re-enable refresh the display again. StartPurchase passes the
 * product's id to the controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPRequestController : MonoBehaviour, IPurchaseFinishedListener 
{
	// ------------------------ STRUCTS ------------------------
	// ------------- PRIVATE
	// ------------- PUBLIC

	// ------------------------ FIELDS ------------------------
	// ------------- PRIVATE

	// ------------- PUBLIC
	public IAPType iapType;
	public PlaneModelType planeModelType;
	public Text priceLabel;
	public Text nameLabel;
	public Text nickNameLabel;
	public Text descriptionLabel;
	public Image displayImage;
	public Button purchaseButton;
	public UIPlaneStatsDisplay[] uIPlaneStatsDisplay;

	// ------------------------ STRUCTS ------------------------
	// ------------- PRIVATE
	// ------------- PUBLIC

	// ------------------------ PROPERTIES ------------------------
	// ------------- PRIVATE
	// ------------- PUBLIC

	// ------------------------ PRIVATE METHODS ------------------------
	// ------------------------ PUBLIC METHODS ------------------------
	private void Init()
	{
		// Guarded so this object registers as a listener only once. FindObjectOfType picks
		// whichever IAPController is in the scene.
		if (!hasInited) 
		{
			translator = GetComponent <LanguageScriptController> ();
			iapController = FindObjectOfType<IAPController>();
			iapController.AddPurchaseFinishedListener(this);

			hasInited = true;
		}
	}
	// ------------- PRIVATE

	// ------------- PUBLIC

	// ------------- PROTECTED

	// ------------- UNITY OVERRIDES
	void Update() 
	{}
	
	private IAPController iapController;
	private LanguageScriptController translator;
	private bool hasInited = false;

	// ---------------------------------------
	// OnEnable
	// ---------------------------------------
	protected void OnEnable()
	{
		// Before the first RefreshDisplay call has run Init, enabling does nothing.
		if (hasInited) 
		{
			RefreshDisplay ();
		}
	}

	// ---------------------------------------
	// RefreshDisplay
	// ---------------------------------------
	public void RefreshDisplay()
	{
		Init ();

		if (nameLabel != null) 
		{
			// Plane entries show the plane name. NONE marks a loot-box package, shown as its count
			// plus translated text; for example, Tier2 shows 7 followed by the loot_boxes text.
			if(planeModelType != PlaneModelType.NONE)
			{
				nameLabel.text = PlaneManager.Instance.GetPlaneDisplayName (planeModelType);
			}
			else
			{
				nameLabel.text = iapController.GetAmountOfLootBoxRewards (iapType) + " " + translator.GetText ("loot_boxes");
			}
		}

		if (nickNameLabel != null && planeModelType != PlaneModelType.NONE) 
		{
			nickNameLabel.text = PlaneManager.Instance.GetPlaneDisplayNickName (planeModelType);
		}

		if (descriptionLabel != null) 
		{
			descriptionLabel.text = iapController.GetDescriptionString(iapType);
		}

		bool isAvailable = iapController.IsIAPAvailable (iapType);

		if (purchaseButton != null) 
		{
			purchaseButton.interactable = isAvailable;
		}
		
		if (priceLabel != null) 
		{
			// Unavailable items show the translated not_available text instead of a price.
			priceLabel.text = isAvailable ? iapController.GetPriceString(iapType) : translator.GetText("not_available");
		}

		if (priceLabel != null && !isAvailable) 
		{
			// A smaller font for the unavailable text; only this path sets the size.
			priceLabel.fontSize = 19;
		}

		// The array must be assigned, even if empty. Each panel is refreshed with planeModelType,
		// NONE included.
		for(int i = 0; i < uIPlaneStatsDisplay.Length; i++)
		{
			uIPlaneStatsDisplay [i].Refresh (planeModelType);
		}
	}

	// ---------------------------------------
	// StartPurchase
	// Starts the purchase process
	// ---------------------------------------
	public void StartPurchase()
	{
		// Needs iapController, which is set only after Init has run through an earlier
		// RefreshDisplay.
		iapController.InitiatePurchase (iapController.GetID(iapType));
	}

	// IPurchaseFinishedListener impl

	// ---------------------------------------
	// OnPurchaseFinished
	// ---------------------------------------
	public void OnPurchaseFinished(bool _success)
	{
		// Refreshes on success and failure alike, so the button and price reflect the new
		// ownership.
		RefreshDisplay ();
	}
}
