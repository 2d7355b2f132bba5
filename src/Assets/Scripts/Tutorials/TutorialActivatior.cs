/*
 * Requests a configured set of tutorials from TutorialManager, either on demand or at Start once
 * the player has completed enough levels.
 */
using UnityEngine;

[System.Serializable]
public class activateListElement
{
    public TutorialIdentifier identifier;

    public RectTransform customTransform;
}

public class TutorialActivatior : MonoBehaviour
{
    public bool ActivateOnStart;

    public int numberOfMissionsActive;

    public activateListElement[] tutorialsToActivate = new activateListElement[1];

    // Use this for initialization
    void Start()
    {
        if (ActivateOnStart)
        {
            // Zero or less means no level requirement; otherwise e.g. 3 needs at least three
            // completed levels.
            if (numberOfMissionsActive > 0)
            {
                if (LevelManager.Instance.HowManyLevelsPlayerCompleted() >= numberOfMissionsActive)
                {
                    ActiaveTutorials();
                }
            }
            else
            {
                ActiaveTutorials();
            }
        }
    }

    public void ActiaveTutorials()
    {
        // ShowTutorial still filters each request, so seen or unmet tutorials are not queued.
        foreach (activateListElement element in tutorialsToActivate)
        {
            TutorialManager.Instance.ShowTutorial(element.identifier, element.customTransform);
        }
    }
}
