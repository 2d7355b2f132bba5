/*
 * Lets the player pick English or French through LanguageManager and keeps the two buttons in step
 * by disabling the one for the active language.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISetLanguageOptions : MonoBehaviour
{
    public bool disableLanguageChange;
    public Button englishButton;
    public Button frenchButton;

    private void Start()
    {
        RefreshButtons();
    }

    public void SetEnglish()
    {
        LanguageManager.Instance.SetLanguageEnglish();
        RefreshButtons();
    }
    public void SetFrench()
    {
        LanguageManager.Instance.SetLanguageFrench();
        RefreshButtons();
    }

    private void RefreshButtons()
    {
        // When disableLanguageChange is set, the buttons keep the states they have in the scene.
        if (disableLanguageChange)
        {
            return;
        }

        englishButton.interactable = GameSettings.Instance.ActiveLanguage != LanguageType.ENGLISH;
        // Any active language other than English disables the French button and enables the
        // English one.
        frenchButton.interactable = GameSettings.Instance.ActiveLanguage == LanguageType.ENGLISH;
    }
}
