/*
 * Shows the current skill point count from GameSettings. It hides both the count and an extra
 * image when the upgrade controller reports that nothing is affordable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotUpgradeSkillPointsDisplay : MonoBehaviour
{
    public Text skillPointDisplay;
    public UIPilotUpgradeController uIPilotUpgradeController;
    public Image imageToHide;

    private void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        // Looked up by scene search when no controller was assigned in the inspector, so Refresh
        // still has one to query.
        if ( uIPilotUpgradeController == null)
        {
            uIPilotUpgradeController = FindObjectOfType<UIPilotUpgradeController>();
        }
        bool areWeDisplayingSkillPoint = uIPilotUpgradeController.CanPlayAffordAnything();
        skillPointDisplay.enabled = areWeDisplayingSkillPoint;
        imageToHide.enabled = areWeDisplayingSkillPoint;
        skillPointDisplay.text = GameSettings.Instance.CurrentSkillPoints.ToString();
    }
}
