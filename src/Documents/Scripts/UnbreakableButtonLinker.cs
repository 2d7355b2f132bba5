/*
 * Forwards button clicks to the language, menu, gamepad-mapping and tutorial managers. All but the
 * tutorial reset find their target by a scene search at click time rather than through a stored
 * reference.
 */
using UnityEngine;

public class UnbreakableButtonLinker : MonoBehaviour
{
    public void ChangeLanguageToEnglish()
    {
        FindObjectOfType<LanguageManager>().SetLanguageEnglish();
    }

    public void ChangeLanguageToFrench()
    {
        FindObjectOfType<LanguageManager>().SetLanguageFrench();
    }

    public void ReturnToPreviousMenu()
    {
        FindObjectOfType<UIManager>().ActivatePervousUIMenu();
    }

    public void CloseGamepadMappingScreen()
    {
        FindObjectOfType<TutorialReset>().hideGamepadMappingScreen();
    }

    public void ResetAllTutorials()
    {
        TutorialManager.Instance.ResetAllTutorials();
    }
}
