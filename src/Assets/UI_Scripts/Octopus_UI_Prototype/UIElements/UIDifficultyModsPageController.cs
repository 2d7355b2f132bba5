/*
 * Binds a button to the global sticky-aim setting and tints its image with the on or off colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDifficultyModsPageController : MonoBehaviour
{

    public Color optionOffColour;
    public Color optionOnColour;

    public Button stickyAimButton;
    public Image stickyAimButtonImage;

    // Use this for initialization
    void Start()
    {
        // The colour starts from the stored setting, so it is right before any click.
        stickyAimButtonImage.color = (GameSettings.Instance.StickyAimEnabled ? optionOnColour : optionOffColour);
        stickyAimButton.onClick.AddListener(ToggleStickyAim);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Flips the shared setting and recolours from the new value.
    /// </summary>
    public void ToggleStickyAim()
    {
        GameSettings.Instance.StickyAimEnabled = !GameSettings.Instance.StickyAimEnabled;
        stickyAimButtonImage.color = (GameSettings.Instance.StickyAimEnabled ? optionOnColour : optionOffColour);
    }
}
