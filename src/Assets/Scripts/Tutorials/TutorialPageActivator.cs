/*
 * Steps a tutorial page through a list of Animators, one per step, and then switches to the next
 * page GameObject. Each step change is two animations. AdvanceTutorial plays the current step's
 * "_Outro". Each ActivateTutorialTransition call, relayed by TutorialActivateEvent, either swaps
 * to the new step and plays its "_Intro", or clears Advancing. While Advancing is set, further
 * AdvanceTutorial calls are ignored. Language buttons on the page also refresh texts in other UI
 * components.
 */
using UnityEngine;

public class TutorialPageActivator : MonoBehaviour
{
    public Animator[] tutorialAnimations;

    public GameObject nextTutorialPage;

    public GameObject prevTutorialPage;

    public bool isFirstPage;

    public int pageNumber;

    public GameObject[] ObjeectsToDeactivateOnEndOfPage;

    public UISetLanguageOptions uISetLanguageOptions;

    public UILoadingScreenRandomFact uILoadingScreenRandomFact;

    public LoadLevelAfterAnimation loadLevelAdfterAnimation;

    public UIDailyRewardSystem uIDailyRewardSystem;

    internal Animator currentAnimator;

    private int tutorialIndex;

    /// <summary>
    /// Advancing blocks AdvanceTutorial until the outro and intro pair has finished. playedPrevious
    /// tells ActivateTutorialTransition whether the outro (false) or the intro (true) has just
    /// ended.
    /// </summary>
    private bool Advancing;

    private bool playedPrevious;

    private void OnEnable()
    {
        resetActiveObjects();
    }

    public void ActivateTutorialTransition()
    {
        if (Advancing)
        {
            if (!playedPrevious)
            {
                playedPrevious = true;
                if (tutorialIndex < tutorialAnimations.Length)
                {
                    currentAnimator = tutorialAnimations[tutorialIndex];
                    StartPlayingAnimations();
                }

                if (tutorialIndex == tutorialAnimations.Length && nextTutorialPage != null)
                {
                    nextTutorialPage.SetActive(true);
                    gameObject.SetActive(false);
                }
            }
            else
            {
                Advancing = false;
            }
        }
    }

    private void StartPlayingAnimations()
    {
        if (!playedPrevious)
        {
            // currentAnimator still points at the step being left here, because
            // ActivateTutorialTransition moves it to the new index only after this outro.
            PlayAnimation(currentAnimator,"_Outro");
        }
        else
        {
            currentAnimator.gameObject.SetActive(true);
            PlayAnimation(currentAnimator, "_Intro");
        }
        
    }

    public void AdvanceTutorial()
    {
        if (!Advancing && tutorialAnimations.Length > 0)
        {
            // Example with three steps: successive calls move the index 0→1→2, and reaching 2
            // hides the end-of-page objects. The third call makes it 3, which opens the next page
            // instead.
            tutorialIndex++;


            if (tutorialIndex < tutorialAnimations.Length)
            {
                playedPrevious = false;
                Advancing = true;
                StartPlayingAnimations();

                if(tutorialIndex == tutorialAnimations.Length - 1)
                {
                    for (int i = 0; i < ObjeectsToDeactivateOnEndOfPage.Length; i++)
                    {
                        ObjeectsToDeactivateOnEndOfPage[i].SetActive(false);
                    }
                }
            }
            else if (nextTutorialPage != null)
            {
                nextPage();
            }
            
        }
    }

    public void PlayAnimation(Animator _Target, string _introOrOutro)
    {
        // The state name comes from currentAnimator's GameObject name. For example, "Step2" plus
        // "_Intro" plays state "Step2_Intro" from the start, on layer 0.
        _Target.Play(currentAnimator.gameObject.name + _introOrOutro, 0, 0f);
    }

    public void resetActiveObjects()
    {
        for (int i = 0; i < tutorialAnimations.Length; i++)
        {
            if (i == 0)
            {
                tutorialAnimations[i].gameObject.SetActive(true);
            }
            else
            {
                tutorialAnimations[i].gameObject.SetActive(false);
            }
           
        }

        for (int i = 0; i < ObjeectsToDeactivateOnEndOfPage.Length; i++)
        {
            ObjeectsToDeactivateOnEndOfPage[i].SetActive(true);
        }

        // Both flags start true, so the first ActivateTutorialTransition only clears Advancing.
        // The first step's intro must therefore finish before the page can advance.
        if (tutorialAnimations.Length > 0)
        {
            tutorialIndex = 0;
            currentAnimator = tutorialAnimations[0];
            playedPrevious = true;
            Advancing = true;
        }
    }

    public void nextPage()
    {
        nextTutorialPage.SetActive(true);
        gameObject.SetActive(false);
    }

    public void prevPage()
    {
        prevTutorialPage.SetActive(true);
        gameObject.SetActive(false);
    }

    public void SetLanuageFromTutorialEnglish()
    {
        uISetLanguageOptions.SetEnglish();
        ManuallyUpdateLanguages();
    }

    public void SetLanuageFromTutorialFrench()
    {
        uISetLanguageOptions.SetFrench();
        ManuallyUpdateLanguages();
    }

    private void ManuallyUpdateLanguages()
    {
        uILoadingScreenRandomFact.GetRandomValues();
        uILoadingScreenRandomFact.DisplayPlaneAndFact();

        loadLevelAdfterAnimation.ManuallyChangeLanguage();

        uIDailyRewardSystem.ManuallyChangeLanguage();
    }
}
