/*
 * Switches the options menu between its Graphics, Difficulty and Controls pages. GoToState shows
 * only the matching display, disables the matching tab button and plays an animator transition
 * named after the old and new pages. SetOverridePage stores a page in advance and opens the
 * Options menu through UIManager. ActivateOverridePage later jumps to that stored page once and
 * can also open the gamepad remapping menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOptionMenuController : MonoBehaviour
{
    public Animator animator;
    /// <summary>
    /// This holds the page shown last and supplies the "From" half of the animation state name.
    /// </summary>
    private string currentState;

    //these are the bits that we turn on and off to hide or show the menus
    public Button optionsButton;
    public GameObject optionsDisplay;

    public Button difficultyButton;
    public GameObject difficultyModsDisplay;

    public Button controlsButton;
    public GameObject controlsDisplay;

    public bool showGamepadMapping;


    public string overrideState = string.Empty;

    //control what view the player should start with
    public void SetStartCurrentState(string _CurrentState)
    {
        // currentState is set before GoToState, so the start page equals currentState and no
        // transition animation plays.
        currentState = _CurrentState;
        GoToState(_CurrentState);
    }

    public void ActivateOverridePage()
    {
        // The override is used only once: it is cleared here, so later calls do nothing until
        // SetOverridePage runs again.
        if (overrideState != string.Empty)
        {
            GoToState(overrideState);
            overrideState = string.Empty;
            if (showGamepadMapping)
            {
                GameObject.FindObjectOfType<UIControllerMapping>().SetRemappingMenuActive(true);
                showGamepadMapping = false;
            }
        }
    }

    //switch between the different main menu views
    public void SetOverridePage(string goalState)
    {
        overrideState = goalState;
        UIManager.Instance.ActivateUIMenu("Options");
    }

    public void GoToState(string goalState)
    {
        optionsButton.interactable = true;
        difficultyButton.interactable = true;
        controlsButton.interactable = true;

		if (optionsDisplay != null)
		{
			optionsDisplay.SetActive(goalState == "Graphics");
		}
		if (difficultyModsDisplay != null)
		{
			difficultyModsDisplay.SetActive(goalState == "Difficulty");
		}
		if (controlsDisplay != null)
		{
			controlsDisplay.SetActive(goalState == "Controls");
		}

		if (goalState == "Graphics")
		{
			optionsButton.interactable = false;
		}

		if (goalState == "Difficulty")
		{
			difficultyButton.interactable = false;
		}

		if (goalState == "Controls")
		{
			controlsButton.interactable = false;
		}

        if (goalState != currentState)
        {
            // For example, moving from Graphics to Controls plays
            // "Intro_ControlsPage_FromGraphics".
            animator.Play("Intro_" + goalState + "Page_From" + currentState);
        }

        currentState = goalState;
    }
}
