/*
 * Queues tutorial popups and shows them one at a time, tracking seen tutorials as bit flags stored
 * in PlayerPrefs. ShowTutorial checks per-tutorial conditions and adds the matching
 * TutorialElement to a queue, or to a holding list when time is not at normal speed. Update moves
 * held items to the front once time runs. Once the loading screen is disabled and
 * setAbleToAdvanceTrue has released the previous popup, it shows the head of the queue, may slow
 * or freeze time, and marks the tutorial seen. A highlighter rectangle eases toward
 * HighlighterPosition every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {

    private static TutorialManager instance;


    public static TutorialManager Instance
    {
        get
        {
            // Found lazily on first access; stays null if no TutorialManager exists in the scene.
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<TutorialManager>();
            }

            return instance;
        }
    }
    [Header("TESTING TOOLS: SAM TURN THIS OFF YOU IDIOT!")]
    public bool TestTutorials = false;

    [Header("Tutorial Objects")]
    public RectTransform Highlighter;
    /// <summary>
    /// x and y are the highlighter's anchored target position, z and w its target size; Update uses
    /// the absolute values of z and w.
    /// </summary>
    public Vector4 HighlighterPosition;
    public TutorialPopupController popup;
    public GameObject Blocker;
    public float HighlighterLerpSpeed = 1.0f;
    public Sprite[] HighlightShapes;


    [Header("Tutorial List")]
    public TutorialElement[] TutorialElements;
    /// <summary>
    /// Bit set of identifiers already shown; the masking and ORing in this class treat
    /// TutorialIdentifier as flags.
    /// </summary>
    private TutorialIdentifier seenTutorials = 0;

    private bool isLoaded = false;
    /// <summary>
    /// Set only when this manager slowed or froze time, so setAbleToAdvanceTrue restores time only
    /// in that case.
    /// </summary>
    private bool IStoppedTime = false;

    private List<TutorialElement> tutorialsToActivate = new List<TutorialElement>();
    private List<TutorialElement> tutorialsToWaitForRealtime = new List<TutorialElement>();
    /// <summary>
    /// Cleared while a popup is showing; the queue does not advance until setAbleToAdvanceTrue is
    /// called.
    /// </summary>
    private bool ableToAdvance = true;

    private Dictionary<TutorialIdentifier, TutorialElement> TutorialRefrenceDictionary = new Dictionary<TutorialIdentifier, TutorialElement>();

    private void Start()
    {
        // Tutorials wait until this loading screen object is disabled; Start needs a
        // LoadLevelAfterAnimation with a UINotifyOnDisable in the scene.
        GameObject.FindObjectOfType<LoadLevelAfterAnimation>().GetComponent<UINotifyOnDisable>().AddOnDisabledListener(OnLoadingScreenDisabled);

        popup.gameObject.SetActive(false);
        resetHighlighter();
        seenTutorials = (TutorialIdentifier) PlayerPrefs.GetInt("seenTutorials");
        foreach (TutorialElement T in TutorialElements)
        {
            // Dictionary.Add throws if two elements share an identifier, and later lookups throw
            // for identifiers not listed here.
            TutorialRefrenceDictionary.Add(T.tutorialIdentifier, T);
        }
    }

    private void OnLoadingScreenDisabled()
    {
        isLoaded = true;
    }

    public void ShowTutorial(TutorialIdentifier _tutorialIdentifier, RectTransform _customParentObject = null)
    {
        // If all bits of the identifier are already set, it was shown; instead of being queued,
        // the tutorial it names for removal is dropped from both lists.
        if ((seenTutorials & _tutorialIdentifier) == _tutorialIdentifier)
        {
            removeTutorial(_tutorialIdentifier);
            return;
        }

        switch (_tutorialIdentifier)
        {
            case TutorialIdentifier.OpenPilotScreen:
                if (GameSettings.Instance.CurrentSkillPoints > 0)
                {
                    addTutorialToList(_tutorialIdentifier, _customParentObject);
                }
                
                break;
            case TutorialIdentifier.OpenLootboxMenu:
            case TutorialIdentifier.OpenLootboxVictory:
                if (GameSettings.Instance.LootboxCount > 0)
                {
                    addTutorialToList(_tutorialIdentifier, _customParentObject);
                }
                
                break;
            case TutorialIdentifier.MoveJoystick:
                if (PlayerPrefs.GetString("InputType") == PlayerInputType.TOUCH.ToString() && !LevelManager.Instance.isInMenu())
                {
                    addTutorialToList(_tutorialIdentifier, _customParentObject);
                }
                break;
            case TutorialIdentifier.MoveTilt:
                if (PlayerPrefs.GetString("InputType") == PlayerInputType.TILT.ToString() && !LevelManager.Instance.isInMenu())
                {
                    addTutorialToList(_tutorialIdentifier, _customParentObject);
                }
                break;
            default:
                addTutorialToList(_tutorialIdentifier, _customParentObject);
                break;
        }
        
    }

    private void Update()
    {
        if (Time.timeScale != 0)
        {
            // Time is running again, so held tutorials jump ahead of the queue; inserting each at
            // index 0 reverses their held order.
            if (tutorialsToWaitForRealtime.Count > 0)
            {
                foreach (TutorialElement T in tutorialsToWaitForRealtime)
                {
                    tutorialsToActivate.Insert(0, T);
                }
                tutorialsToWaitForRealtime.Clear();
            }
            
        }

        if (isLoaded && ableToAdvance && tutorialsToActivate.Count > 0)
        {
            // TestTutorials bypasses both the seen check and the on-screen check.
            if (((seenTutorials & tutorialsToActivate[0].tutorialIdentifier) != tutorialsToActivate[0].tutorialIdentifier && isParentObjectActive(tutorialsToActivate[0])) || TestTutorials)
            {
                switch (tutorialsToActivate[0].stopTimeMode)
                {
                    case TutorialTimeScaleMode.SLOW_MO:
                        // Skipped when time is already stopped, so IStoppedTime stays false and
                        // time is left as it is.
                        if (Time.timeScale > 0)
                        {
                            TimeManager.Instance.SetTargetLerpTimeNum(0);
                            IStoppedTime = true;
                        }
                        break;
                    case TutorialTimeScaleMode.INSTANT:
                        TimeManager.Instance.SetTimeFreeze();
                        IStoppedTime = true;
                        break;
                    case TutorialTimeScaleMode.NO_EFFECT:
                        break;
                }

                popup.gameObject.SetActive(true);
                popup.ShowPopup(tutorialsToActivate[0]);




                seenTutorials |= tutorialsToActivate[0].tutorialIdentifier;
                
                setHighlightShape(tutorialsToActivate[0].highlightSpriteIndex);
                tutorialsToActivate.RemoveAt(0);
                Highlighter.gameObject.SetActive(true);
                Blocker.SetActive(true);
                ableToAdvance = false;
                // Persisted immediately so the tutorial stays seen across sessions.
                PlayerPrefs.SetInt("seenTutorials", (int)seenTutorials);
            }
            else
            {
                // Dropped because it was seen or its parent is off screen; setAbleToAdvanceTrue
                // then restores time and hides the UI if nothing else is queued.
                tutorialsToActivate.RemoveAt(0);
                setAbleToAdvanceTrue();
            }

        }

        // Unscaled time keeps the ease moving while time is frozen; e.g. speed 1 at 60 fps covers
        // about 1/60 of the remaining distance per frame.
        Highlighter.anchoredPosition = Vector2.Lerp(Highlighter.anchoredPosition, new Vector2(HighlighterPosition.x, HighlighterPosition.y), Time.unscaledDeltaTime * HighlighterLerpSpeed);
        Highlighter.sizeDelta = Vector2.Lerp(Highlighter.sizeDelta, new Vector2(Mathf.Abs(HighlighterPosition.z), Mathf.Abs(HighlighterPosition.w)), Time.unscaledDeltaTime * HighlighterLerpSpeed);
    }

    public void removeTutorial(TutorialIdentifier _tutorialToRemove)
    {
        // Looks up what the seen tutorial wants removed, then removes every held or queued element
        // with that identifier, iterating backwards so RemoveAt skips nothing.
        TutorialIdentifier removeTut = TutorialRefrenceDictionary[_tutorialToRemove].removeTutorial;
        for (int i = tutorialsToWaitForRealtime.Count - 1; i >= 0; i--)
        {
            if (tutorialsToWaitForRealtime[i].tutorialIdentifier == removeTut)
            {
                Debug.Log("Removing Tut");
                tutorialsToWaitForRealtime.RemoveAt(i);
            }
        }

        for (int i = tutorialsToActivate.Count - 1; i >= 0; i--)
        {
            if (tutorialsToActivate[i].tutorialIdentifier == removeTut)
            {
                Debug.Log("Removing Tut");
                tutorialsToActivate.RemoveAt(i);
            }
        }


    }

    private void addTutorialToList(TutorialIdentifier _tutorialToShow, RectTransform _customParentObject = null, bool stopInstantly = false)
    {
        TutorialElement _tutorial = TutorialRefrenceDictionary[_tutorialToShow];

        // A tutorial already in the queue is not added twice; the holding list is not checked.
        if (!tutorialsToActivate.Contains(_tutorial))
        {
            TutorialElement tempTut = _tutorial;
            if (_customParentObject != null)
            {
                tempTut.parentTo = _customParentObject;
            }

            // Deferred while time runs at anything other than normal speed; Update releases it as
            // soon as timeScale is nonzero.
            if (Time.timeScale != 1 && _tutorial.waitForRealtime)
            {
                tutorialsToWaitForRealtime.Add(tempTut);
            }
            else
            {
                tutorialsToActivate.Add(tempTut);
            }
            
        }
    }

    public void setAbleToAdvanceTrue()
    {
        
        ableToAdvance = true;
        // Only when the queue is empty is time restored and the overlay hidden; otherwise Update
        // goes on to the next queued tutorial.
        if (tutorialsToActivate.Count == 0)
        {
            if (IStoppedTime)
            {
                TimeManager.Instance.SetTargetLerpTimeNum(1);
                IStoppedTime = false;
            }


            resetHighlighter();
            popup.gameObject.SetActive(false);
        }
        
    }

    private void resetHighlighter()
    {
        // Snaps to the current target before replacing it with a full-screen rectangle, so
        // afterwards Update eases the highlighter toward full screen.
        Highlighter.anchoredPosition = new Vector2(HighlighterPosition.x, HighlighterPosition.y);
        Highlighter.sizeDelta = new Vector2(HighlighterPosition.z, HighlighterPosition.w);
        HighlighterPosition = new Vector4(0, 0, Screen.width, Screen.height);
        Highlighter.gameObject.SetActive(false);
        Blocker.SetActive(false);
        
    }

    private void setHighlightShape(int _shapeIndex)
    {
        Highlighter.GetComponent<Image>().sprite = HighlightShapes[_shapeIndex];
    }

    private bool isParentObjectActive(TutorialElement T)
    {
        if (T.parentTo == null)
        {
            return true;
        }
        
        // Visible means parentTo's position lies within 0..Screen.width and 0..Screen.height, e.g.
        // x = -5 fails; it must also be active in hierarchy unless showWhileInactive is set.
        bool xCheck = false;
        bool yCheck = false;
        if (T.parentTo.position.x  >= 0)
        {
            if (T.parentTo.position.x <= Screen.width)
            {
                xCheck = true;
            }
        }
        if (T.parentTo.position.y  >= 0)
        {
            if (T.parentTo.position.y <= Screen.height)
            {
                yCheck = true;
            }
        }

        if (((T.showWhileInactive && xCheck && yCheck) || (T.parentTo.gameObject.activeInHierarchy && xCheck && yCheck)))
        {

            return true;
        }
        return false;
    }

    public void ResetAllTutorials()
    {
        // Clears only the seen flags; tutorials already held or queued are unaffected.
        seenTutorials = TutorialIdentifier.None;
        PlayerPrefs.SetInt("seenTutorials",0);
    }
}
