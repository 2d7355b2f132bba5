/*
 * Resets the tutorial pages, marks the tutorial as completed, and switches between the tutorial
 * and the controls remapping menu while the UI state is "Tutorial".
 */
using UnityEngine;

public class TutorialReset : MonoBehaviour
{
    public TutorialPageActivator[] tutorialPages;

    public UIOptionMenuController optionMenuController;

    public UIControllerMapping controllerMapping;

    public GameObject loadingState;

    public void ResetTutorial()
    {
        TutorialPageActivator[] pages = tutorialPages;
        foreach (TutorialPageActivator tutorialPageActivator in pages)
        {
            // Every page is deactivated first, so a first page that was already active is enabled
            // again and its OnEnable reset runs again.
            tutorialPageActivator.gameObject.SetActive(false);
            if (tutorialPageActivator.isFirstPage)
            {
                tutorialPageActivator.gameObject.SetActive(true);
            }
        }
    }

    public void ActivateOutroAnimation()
    {
        GetComponent<Animator>().Play("Outro");
        PlayerPrefs.SetInt("HasCompletedTutorial", 1);
    }

    public void ShowGamepadMappingScreen()
    {
        // Outside the "Tutorial" UI state this does nothing. Otherwise it hides the tutorial and
        // the loading state, opens the options menu on its Controls state with remapping shown,
        // and sets the static GamepadTutorialOpen flag.
        if (UIManager.Instance.currentState == "Tutorial")
        {
            base.gameObject.SetActive(false);
            GraphicsSettings.Instance.gameObject.SetActive(true);
            optionMenuController.gameObject.SetActive(true);
            controllerMapping.SetRemappingMenuActive(true);
            optionMenuController.overrideState = "Controls";
            optionMenuController.GetComponent<Animator>().Play("Intro");
            UIDailyRewardSystem.GamepadTutorialOpen = true;
            loadingState.SetActive(false);
        }
    }

    public void hideGamepadMappingScreen()
    {
        // Reverses ShowGamepadMappingScreen and then plays the outro, which also records the
        // tutorial as completed.
        if (UIManager.Instance.currentState == "Tutorial")
        {
            base.gameObject.SetActive(true);
            controllerMapping.SetRemappingMenuActive(false);
            optionMenuController.gameObject.SetActive(false);
            GraphicsSettings.Instance.gameObject.SetActive(false);
            ActivateOutroAnimation();
            UIDailyRewardSystem.GamepadTutorialOpen = false;

            loadingState.SetActive(true);
        }
    }
}
