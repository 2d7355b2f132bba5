/*
 * Plays the opening comic only on the first call in a session; the static flag is shared by all
 * instances, so later calls open the menu directly.
 */
using UnityEngine;

public class UIMenuComicAnimation : MonoBehaviour
{
    public Animator animator;
    private static bool hasShownIntro;
    public void PlayComicIntro()
    {
        if (!hasShownIntro)
        {
            UIManager.Instance.ActivateUIMenu("Menu", false);
            animator.Play("Menu_OpeningApp");
            hasShownIntro = true;
        }
        else
        {
            UIManager.Instance.ActivateUIMenu("Menu");
        }
    }
}
