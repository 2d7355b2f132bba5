/*
 * Each frame, copies the player plane's health into a fill bar and a current/starting text label.
 * It shows the warning object while the health fraction is below the threshold, and plays a glow
 * animation whenever the fraction has dropped since the previous frame. The previous fraction is
 * seeded when the controller is first fetched, so the first frame does not count as damage.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthControllerView : MonoBehaviour
{
    public Image healthBarFill;
    public Text healthLabel;
    public GameObject lowHealthWarningObject;
    public float lowHealthWarningThreshold = 0.1f;

    public Animator animator;

    HealthController healthController;
    float pervousHealth;


	// Use this for initialization
	void Start ()
    {
    }

	// Update is called once per frame
	void Update ()
    {
        if (healthController == null)
        {
            healthController = PlaneManager.Instance.GetPlayerPlane().GetComponent<HealthController>();
            pervousHealth = healthController.GetHealthAsPercent();
        }

        if (healthController != null)
        {
            // Damage detection sits inside this check, so without a fill image the glow never
            // plays and the previous value is not updated.
            if (healthBarFill != null)
            {
                healthBarFill.fillAmount = healthController.GetHealthAsPercent();


                // Only a decrease triggers the glow; healing or unchanged health does not.
                if (pervousHealth > healthController.GetHealthAsPercent())
                {
                    PlayerHasJustBeenDamaged();
                }
                pervousHealth = healthController.GetHealthAsPercent();
            }
            if (healthLabel != null)
            {
                healthLabel.text = healthController.GetCurrentHealth() + "/" + healthController.startingHealth;
            }
            lowHealthWarningObject.SetActive(healthController.GetHealthAsPercent() < lowHealthWarningThreshold);
        }

	}

    public void PlayerHasJustBeenDamaged()
    {
        animator.Play("HealthBarGlow");
    }
}
