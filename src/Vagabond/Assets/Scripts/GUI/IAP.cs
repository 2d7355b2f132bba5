using UnityEngine.Purchasing;

/// <summary>
/// A store product: its ids in the two stores and its kind. IAPController.iaps holds one per IAPType, in order.
/// </summary>
[System.Serializable]
public class IAP
{
	public string playStoreID;
	public string appStoreID;
	public ProductType type;
}
