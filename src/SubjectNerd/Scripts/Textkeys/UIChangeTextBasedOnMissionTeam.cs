/*
 * Shows britishText or germanText in displayText depending on LevelManager's British-mission flag.
 * Start sets it once, and DisplayText can run again later, once Start has cached LevelManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChangeTextBasedOnMissionTeam : MonoBehaviour
{
    private LevelManager levelManager;

    public Text displayText;

    public string britishText;
    public string germanText;

    // Use this for initialization
    void Start()
    {
        levelManager = LevelManager.Instance;
        DisplayText();
    }

    public void DisplayText()
    {
        if (levelManager.GetIsBritishMission())
        {
            displayText.text = britishText;
        }
        else
        {
            displayText.text = germanText;
        }
    }
}
