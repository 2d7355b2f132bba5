using UnityEngine;

/// <summary>
/// Handles the positioning controllers for the different formation controllers of the ally squadron.
/// </summary>
public class PlaneFormationController : MonoBehaviour
{

    public PlaneWingmanAreaController[] wingmanControllers;

    private HealthController healthController;

    void Start()
    {
        healthController = GetComponent<HealthController>();
    }

    void Update()
    {
        if (!healthController.IsAlive())
        {
            DismissWingmen();
        }
    }

    /// <summary>
    /// Gets the number of AI wingmen active.
    /// </summary>
    /// <returns>The wingman count.</returns>
    public int GetWingmanCount() {
        int count = 0;

		// For each wingman area controller
		for (int i = 0; (i < this.wingmanControllers.Length); i++)
		{
            if (wingmanControllers[i] != null && wingmanControllers[i].GetWingman() != null)
            {
                count++;
            }
		}

        return count;
    }

    /// <summary>
    /// Gets the first active wingman.
    /// </summary>
    /// <returns>The wingman.</returns>
    public GameObject GetWingman()
    {
        GameObject foundWingman = null;

        AIPlaneEntity wingman = null;
        if (wingmanControllers != null)
        {
            for (int i = 0; i < wingmanControllers.Length; i++)
            {
                if (wingmanControllers[i] != null)
                {
                    wingman = wingmanControllers[i].GetWingman();
                    if (wingman != null)
                    {
                        foundWingman = wingman.gameObject;
                        break;
                    }
                }
            }
        }

        return foundWingman;
    }

    /// <summary>
    /// Dismisses all the active wingman.
    /// </summary>
    public void DismissWingmen()
    {
        if (wingmanControllers != null)
        {
            for (int i = 0; i < wingmanControllers.Length; i++)
            {
                if (wingmanControllers[i] != null)
                {
                    if (wingmanControllers[i].GetWingman() != null)
                    {
                        wingmanControllers[i].ToggleWingman();
                    }
                }
            }
        }
    }
}
