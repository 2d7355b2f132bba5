/*
 * Deactivates itself on start if ad removal was already bought; otherwise its click opens the
 * store to buy it.
 */
using UnityEngine;

public class UIRemoveAdsButton : MonoBehaviour
{
    private void Start()
    {
        if ( AdsManager.Instance.HaveNoAdsBeenPurchased() == true )
        {
            gameObject.SetActive ( false );
        }
    }

    public void OpenStoreToBuyNoAds()
    {
        AdsManager.Instance.OpenStoreToBuyNoAds();
    }
}
