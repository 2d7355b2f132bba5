/*
 * Each frame, while the assigned maneuver controller is cooling down, fills the bar by the
 * cooldown percentage and shows the plane icon; otherwise it empties the bar and hides the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManeuversControllerView : MonoBehaviour
{
    public Image barImage;
    public Image planeIconImage;

    public PlaneManeuverController planeManeuverController;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	    if(planeManeuverController.GetIsCoolingDown())
        {
            barImage.fillAmount = planeManeuverController.GetCoolDownDurationAsPercent();
            planeIconImage.enabled = true;
        }
        else
        {
            barImage.fillAmount = 0;
            planeIconImage.enabled = false;
        }
	}
}
