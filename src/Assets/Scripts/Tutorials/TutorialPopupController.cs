/*
 * Shows a tutorial popup described by a TutorialElement. It sets the text, translated when a key
 * is given, with "<break>" turned into line breaks. It places the popup next to the target
 * RectTransform, hands the highlighter rectangle to TutorialManager, picks an arrow and plays the
 * intro animation. A coroutine positions the arrow at the end of the frame. Closing plays the
 * outro only once SetIntroFinished has been called after the latest ShowPopup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspector-edited settings for one tutorial popup; ShowPopup reads its text, target, offsets,
/// direction and arrow offset.
/// </summary>
[System.Serializable]
public class TutorialElement
{
    public string ArrayName;
    public TutorialIdentifier tutorialIdentifier;
    public RectTransform parentTo;
    public Vector2 parentOffset = new Vector2();
    /// <summary>
    /// Scales the popup's position in TutorialParent toward the anchor origin: 0 leaves it at the
    /// target, 1 puts it on the origin, and 0.5 halves the distance.
    /// </summary>
    [Range(0f, 1f)]
    public float MoveTowardScreenCenter;
    public bool waitForRealtime;
    public bool showWhileInactive;
    public TutorialTimeScaleMode stopTimeMode;
    public int highlightSpriteIndex;
    public TutorilaPopupDirection direction;
    /// <summary>
    /// Arrow shift as a fraction of half the text box: for text 400 wide and 0.5, an UP or DOWN
    /// arrow sits at x = 100.
    /// </summary>
    [Range(-0.9f, 0.9f)]
    public float ArrowOffset;
    [TextArea]
    public string tutorialText;
    public TutorialIdentifier removeTutorial;
    public string translationKey = string.Empty; /// The translation key can be set In the Tutorial's Unity Inspector
}

public class TutorialPopupController : MonoBehaviour
{
    public Text tutorialTextObject;
    public Animator animator;
    public RectTransform TutorialParent;

    public Image[] ArrowList;
    private RectTransform targetArrow;


    private bool introFinished = false;

    public void ShowPopup(TutorialElement _tutorialElement)
    {
        if(_tutorialElement.translationKey != string.Empty) /// if the key is set in the inspector translate the text 
        {
            tutorialTextObject.text = LanguageManager.Instance.GetTranslation(_tutorialElement.translationKey).Replace("<break>", "\n");
        }
        else /// old hardcoded text version
        {
            tutorialTextObject.text = _tutorialElement.tutorialText.Replace("<break>", "\n");
        }

        RectTransform myRect = GetComponent<RectTransform>();

       
        if (_tutorialElement.parentTo != null)
        {
            RectTransform objectToHighlight = _tutorialElement.parentTo.GetComponent<RectTransform>();

            // Parenting with local values and a zero anchoredPosition puts the popup on the
            // target's anchor. Reparenting with world position kept then turns that spot into
            // coordinates inside TutorialParent.
            myRect.SetParent(objectToHighlight, false);
            myRect.anchoredPosition = Vector3.zero;
            myRect.SetParent(TutorialParent, true);

            // The highlighter gets the target's position and its size padded by 20 units per axis.
            TutorialManager.Instance.HighlighterPosition = new Vector4(myRect.anchoredPosition.x, myRect.anchoredPosition.y, objectToHighlight.sizeDelta.x + 20, objectToHighlight.sizeDelta.y + 20);

            myRect.anchoredPosition *= 1 - _tutorialElement.MoveTowardScreenCenter;

            

            myRect.anchoredPosition += _tutorialElement.parentOffset;
            // Scale and rotation are reset because reparenting with world position kept can carry
            // over the target's scale and rotation.
            myRect.localScale = Vector3.one;
            myRect.rotation = new Quaternion();
        }
        else
        {
            // Without a target, the highlighter spans the whole screen and the popup sits at the
            // anchor origin.
            TutorialManager.Instance.HighlighterPosition = new Vector4(0, 0, Screen.width, Screen.height);
            myRect.anchoredPosition = Vector3.zero;
        }

        // TutorialElement is a class, so a direction computed here is written onto the shared
        // element, and later calls reuse it instead of recomputing.
        DetermineAutoArrowDirection(ref _tutorialElement, myRect);

        targetArrow = GetArrowToUse(_tutorialElement.direction);
        if (targetArrow != null)
        {
            StartCoroutine(UpdateArrowPosition(_tutorialElement));
        }

        introFinished = false;
        animator.Play("Popup_Intro");
    }

    private IEnumerator UpdateArrowPosition(TutorialElement _tutorialElement)
    {
        // Reads the text rect size only at the end of the frame in which the new text was set.
        yield return new WaitForEndOfFrame();

        float halfWidthX = tutorialTextObject.rectTransform.sizeDelta.x / 2;
        float halfWidthY = tutorialTextObject.rectTransform.sizeDelta.y / 2;

        switch (_tutorialElement.direction)
        {
            case TutorilaPopupDirection.UP:
            case TutorilaPopupDirection.DOWN:
                targetArrow.anchoredPosition = new Vector2(_tutorialElement.ArrowOffset * halfWidthX, 0);
                break;
            case TutorilaPopupDirection.LEFT:
            case TutorilaPopupDirection.RIGHT:
                targetArrow.anchoredPosition = new Vector2(0, _tutorialElement.ArrowOffset * halfWidthY);
                break;
        }


    }

    private void DetermineAutoArrowDirection(ref TutorialElement _tutorialElement, RectTransform _myRect)
    {

        if (_tutorialElement.direction == TutorilaPopupDirection.NONE)
        {
            if (_tutorialElement.parentTo != null)
            {
                // Offsets are popup minus target in world space. For example, (30, 150) is mostly
                // vertical with the popup above, which gives DOWN. Equal magnitudes fall to the
                // horizontal branch.
                float xPos = _myRect.position.x - _tutorialElement.parentTo.position.x;
                float yPos = _myRect.position.y - _tutorialElement.parentTo.position.y;

                if (Mathf.Abs(xPos) < Mathf.Abs(yPos))
                {
                    if (yPos > 0)
                    {
                        _tutorialElement.direction = TutorilaPopupDirection.DOWN;
                    }
                    else
                    {
                        _tutorialElement.direction = TutorilaPopupDirection.UP;
                    }
                }
                else
                {
                    if (xPos < 0)
                    {
                        _tutorialElement.direction = TutorilaPopupDirection.RIGHT;
                    }
                    else
                    {
                        _tutorialElement.direction = TutorilaPopupDirection.LEFT;
                    }
                }
            }
            else
            {
                _tutorialElement.direction = TutorilaPopupDirection.NONE;
            }
        }
    }

    private RectTransform GetArrowToUse(TutorilaPopupDirection direction)
    {
        RectTransform targetArrow = null;
        // ArrowList is expected in the order UP, DOWN, LEFT, RIGHT. Every arrow is disabled in
        // turn and the chosen one is re-enabled on each pass, so only it stays on. NONE or an
        // empty list returns null and shows no arrow.
        for (int i = 0; i < ArrowList.Length; i++)
        {
            ArrowList[i].enabled = false;

            if (direction == TutorilaPopupDirection.UP)
            {
                ArrowList[0].enabled = true;
                targetArrow = ArrowList[0].rectTransform;
            }
            else if (direction == TutorilaPopupDirection.DOWN)
            {
                ArrowList[1].enabled = true;
                targetArrow = ArrowList[1].rectTransform;
            }
            else if (direction == TutorilaPopupDirection.LEFT)
            {
                ArrowList[2].enabled = true;
                targetArrow = ArrowList[2].rectTransform;
            }
            else if (direction == TutorilaPopupDirection.RIGHT)
            {
                ArrowList[3].enabled = true;
                targetArrow = ArrowList[3].rectTransform;
            }
        }

        return targetArrow;
    }

    public void ClosePopup()
    {
        // Each ShowPopup clears introFinished, so a close request before SetIntroFinished is
        // dropped, not queued.
        if (introFinished)
        {
            animator.Play("Popup_Outro");
        }
        
    }

    public void SetIntroFinished()
    {
        introFinished = true;
    }

    public void allowNextTutorialToPlay()
    {
        TutorialManager.Instance.setAbleToAdvanceTrue();
    }
}
