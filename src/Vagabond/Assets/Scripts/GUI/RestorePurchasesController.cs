/*
 * Hides its object on Start. The button handler forwards to IAPController.RestorePurchases.
 */
using UnityEngine;

public class RestorePurchasesController : MonoBehaviour 
{
    // Use this for initialization
    void Start()
    {
         gameObject.SetActive(false);
    }

    public void RestorePurchases()
    {
        IAPController.Instance.RestorePurchases();
    }
}
