/*
 * Shows the player's level on start. It reads the level from the ExperienceManager singleton and
 * passes it to the icon component, which updates the text and the sprite; Refresh can be called
 * again later with a new level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotUpgradeLevelDisplay : MonoBehaviour
{
    public ExperienceManager experienceManager;
    public UIPilotUpgradeLevelDisplayIcon uIPilotUpgradeLevelDisplayIcon;
    // Start is called before the first frame update
    public void Start()
    {
        experienceManager = ExperienceManager.Instance;
        Refresh( experienceManager.currentPlayerLevel );
    }

    public void Refresh( int currentLevel )
    {
        uIPilotUpgradeLevelDisplayIcon.Refresh(currentLevel);

    }
}
