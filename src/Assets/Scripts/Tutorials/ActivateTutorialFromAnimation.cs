/*
 * Passes the given tutorial identifier to the TutorialManager singleton, which shows that
 * tutorial.
 */
using UnityEngine;

public class ActivateTutorialFromAnimation : MonoBehaviour
{
    public void ActivateTutorial(TutorialIdentifier tutorialToActivate)
    {
        TutorialManager.Instance.ShowTutorial(tutorialToActivate);
    }
}
