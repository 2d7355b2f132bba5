/*
 * Holds the summed bonus percentage of the active difficulty mods, changed by the buttons' add and
 * remove calls, and shows it with a percent sign. RefreshAll zeroes the sum and lets every button
 * re-add its active bonus.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyModController : MonoBehaviour
{
    public DifficultyModButton[] difficultyModButtons;
    public Text totalPercentText;

    float percentModTotal = 0f;

    // Use this for initialization
    void Start()
    {
        
    }

    public void AddMod(float modTotal)
    {
        percentModTotal += modTotal;
        SetDisplayTotal();
    }

    public void RemoveMod(float modTotal)
    {
        percentModTotal -= modTotal;
        SetDisplayTotal();
    }

    public void RefreshAll()
    {
        percentModTotal = 0f;
        for (int i = 0; i < difficultyModButtons.Length; i++)
        {
            difficultyModButtons[i].Refresh();
        }
        SetDisplayTotal();
    }

    void SetDisplayTotal()
    {
        totalPercentText.text = percentModTotal.ToString() + "%";
    }

}
