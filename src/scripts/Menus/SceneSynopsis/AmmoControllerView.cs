/*
 * Each frame, mirrors the state of the player plane's weapon at index 0 onto two images. While
 * that weapon reloads, both images fill with reload progress; otherwise the ammo bar shows the
 * ammo fill fraction and the reload overlay is emptied. The shooting controller is looked up
 * lazily from the plane manager until one is found.
 */
using UnityEngine;
using UnityEngine.UI;

public class AmmoControllerView : MonoBehaviour
{
    public Image ammoFill;
    public Image ammoCrosshairReloading;

    int weaponIndex = 0;

    PlaneShootingController shootingController;
    private float reloadStartAmount = -1;

    // Use this for initialization
    void Start()
    {
	
	}

    // Update is called once per frame
    void Update()
    {
        if (shootingController == null)
        {
            shootingController = PlaneManager.Instance.GetPlayerPlane().GetComponent<PlaneShootingController>();
        }

        if (shootingController != null && ammoFill != null)
        {
            if(shootingController.weapons[weaponIndex].isReloading)
            {
                reloadStartAmount = 0;
                // reloadStartAmount is 0 here, so the lerp from 0 to 1 passes the completion
                // through, clamped to 0–1; for example, 0.4 completion gives a fill of 0.4.
                ammoFill.fillAmount = Mathf.Lerp(reloadStartAmount, 1, shootingController.GetReloadCompletion(weaponIndex));
                // Rounds to two decimals, so 0.456 becomes 0.46.
                ammoCrosshairReloading.fillAmount = Mathf.Round(ammoFill.fillAmount * 100) / 100;
            }
            else
            {
                reloadStartAmount = -1;
                ammoFill.fillAmount = shootingController.GetAmmoFillPercent(weaponIndex);
                ammoCrosshairReloading.fillAmount = 0; //0 hides the image in game
            }
        }
    }
}
