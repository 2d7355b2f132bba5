/*
 * Each frame writes the Image fill as a rounded percentage, so a fill of 0.456 shows "46%".
 */
using UnityEngine;
using UnityEngine.UI;

public class FillRateNumToText : MonoBehaviour
{
    public Image fillImage;

    public Text textDisplay;

    private void Update()
    {
        textDisplay.text = Mathf.RoundToInt(fillImage.fillAmount * 100f) + "%";
    }
}
