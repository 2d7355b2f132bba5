/*
 * Toggle button for one difficulty mod that keeps three things in step: the game setting for that
 * mod, its own selected look and the shared controller's running bonus total. Refresh reads the
 * mod's bonus from the experience manager and syncs from the stored setting, only ever adding to
 * the total. That is why the controller zeroes the total before refreshing every button.
 * ButtonPressed flips the setting and adds or subtracts the bonus.
 */
using UnityEngine;

public class DifficultyModButton : MonoBehaviour {

    public DifficultyModType difficultyModType;
    public float percentageBonusWorth;

    public DifficultyModController difficultyModController;

    public ExperienceManager expericenManager;             
    ExperienceManager.DifficultyMod difficultyMod;

    public AudioSource audioSource;
    

    // Use this for initialization
    void Start ()
    {
        expericenManager = ExperienceManager.Instance;
    }

    public void Refresh()
    {
        difficultyMod = expericenManager.GetDifficultyModFromType(difficultyModType);
        percentageBonusWorth = difficultyMod.percentageBonusWorth;
        if (GameSettings.Instance.IsDifficultyModActive(difficultyModType))
        {
            SetVisualButtion(true);
            difficultyModController.AddMod(percentageBonusWorth);
        }
        else
        {
            SetVisualButtion(false);
        }
    }    

    public void ButtonPressed()
    {
        if (GameSettings.Instance.IsDifficultyModActive(difficultyModType))
        {
            // Subtracts the percentageBonusWorth last set by Refresh, so Refresh must have run for
            // the total to match what was added.
            difficultyModController.RemoveMod(percentageBonusWorth);
            SetVisualButtion(false);
            GameSettings.Instance.SetDifficultyModActive(difficultyModType, false);            
        } 
        else
        {
            difficultyModController.AddMod(percentageBonusWorth);
            SetVisualButtion(true);
            GameSettings.Instance.SetDifficultyModActive(difficultyModType, true);
        }

        if (audioSource.enabled)
            audioSource.Play();
    }

    void SetVisualButtion(bool isSelected)
    {
        if (isSelected)
        {
            GetComponent<UIButtonSetVisualStatus>().SetSelected();           
        } 
        else
        {
            GetComponent<UIButtonSetVisualStatus>().SetUnlocked();
        }
    }
}
