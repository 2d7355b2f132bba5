/*
 * Forwards an AnimationFinshed call to the linked page's ActivateTutorialTransition.
 */
using UnityEngine;

public class TutorialActivateEvent : MonoBehaviour
{
    public TutorialPageActivator Page;

    public void AnimationFinshed()
    {
        Page.ActivateTutorialTransition();
    }
}
