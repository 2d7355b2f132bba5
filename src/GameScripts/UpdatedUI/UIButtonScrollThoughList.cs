/*
 * Pages this RectTransform sideways in steps of sizeToScrollThrough. The scroll and snap methods
 * change only a target x and the page index, then lock the left buttons on the first page and the
 * right buttons on the last; Update eases the real position toward the target on unscaled time, so
 * it keeps moving while the time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonScrollThoughList : MonoBehaviour
{
    public float sizeToScrollThrough;
    public UIButtonSetVisualStatus[] rightButtons;
    public UIButtonSetVisualStatus[] leftButtons;

    public int index;
    public int pageCount;
    private float cellSizePerObject;
    private float targetPosX;

    public float scrollSpeed = 2.5f;

    public bool SetPageCountManually = false;

    private RectTransform myRect;

    private void Awake()
    {
        myRect = GetComponent<RectTransform>();
        // Without this flag, pageCount reaches the buttons only once SetAmountOfPages is called.
        if(SetPageCountManually)
        {
            SetAmountOfPages(pageCount);
        }
    }
    
    void Update()
    {
        // Each frame closes the fraction scrollSpeed times frame time of the remaining gap, so
        // motion slows as it nears the target.
        myRect.anchoredPosition = Vector2.Lerp(myRect.anchoredPosition, new Vector2 ( targetPosX, myRect.anchoredPosition.y ), scrollSpeed * Time.unscaledDeltaTime );
    }

    public void ScrollRight()
    {   
        targetPosX += sizeToScrollThrough;
        index++;
        SetButtonsLockedUnlocked();
    }

    public void ScrollLeft()
    {
        targetPosX -= sizeToScrollThrough;
        index--;
        SetButtonsLockedUnlocked();
    }

    public void SnapToIndex(int _Index)
    {
        index = _Index;
        // Absolute position from the index: size 400 and index 2 give x 800.
        targetPosX = sizeToScrollThrough * index;
        SetButtonsLockedUnlocked();
    }

    public void SnapToIndexNoMotion(int _Index)
    {
        SnapToIndex(_Index);
        // Places the rect at once, skipping the eased motion.
        myRect.anchoredPosition = new Vector2(targetPosX, myRect.anchoredPosition.y);
    }

    private void SetListOfButtonStatus(UIButtonSetVisualStatus[] _ArrayOfButtons, bool _ShouldLock)
    {
        for (int i = 0; i < _ArrayOfButtons.Length; ++i)
        {
            if (_ShouldLock)
            {
                _ArrayOfButtons[i].SetLocked();
            }
            else
            {
                _ArrayOfButtons[i].SetUnlocked();
            }
        }
    }

    private void SetButtonsLockedUnlocked()
    {
        if (index == 0)
        {
            SetListOfButtonStatus(leftButtons, true);
        }
        else
        {
            SetListOfButtonStatus(leftButtons, false);
        }

        // With one page both sides lock, since index 0 is also pageCount - 1.
        if (index == pageCount - 1)
        {
            SetListOfButtonStatus(rightButtons, true);
        }
        else
        {
            SetListOfButtonStatus(rightButtons, false);
        }   
    }

    public void SetAmountOfPages(int _PageCount)
    {
        pageCount = _PageCount;
        SetButtonsLockedUnlocked();
    }
}
