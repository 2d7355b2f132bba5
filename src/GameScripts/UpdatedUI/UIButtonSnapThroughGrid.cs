/*
 * Pages a GridLayoutGroup sideways one cell width at a time, starting from its x position at
 * Awake. Moving right raises x and lowers the index, moving left does the opposite, and each move
 * asks the level-select page controller to refresh its message and relocks the edge buttons.
 * Update eases toward the target on scaled time, so it stops while the time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonSnapThroughGrid : MonoBehaviour
{
    public UIButtonSetVisualStatus[] rightButtons;
    public UIButtonSetVisualStatus[] leftButtons;

    public UILevelSelectPageController uILevelSelectPageController;
    public UIResultScreenTotal uIResultScreenTotal;

	int index;
	int pageCount;
	float cellSizePerObject;
	float targetPosX;
	float originalOffset;

	public float scrollSpeed = 2.5f;
	
	//The grid layout grup component is just controlling the layout, doing  the math its actually making me do the same, but i guess it doesnt need them, since it makes it into a public variable
	
	void Awake ()
	{
		// The starting x is kept as the offset for index 0.
		targetPosX = GetComponent<RectTransform> ().anchoredPosition.x;
		cellSizePerObject = GetComponent<GridLayoutGroup> ().cellSize.x;

		originalOffset = targetPosX;
        // Copied once here; later changes arrive only through SetAmountOfPages.
        pageCount = uILevelSelectPageController.amountOfPages;
	}
	
	void Update()
	{
		// Closes the fraction scrollSpeed times frame time of the remaining gap each frame.
		GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp( GetComponent<RectTransform> ().anchoredPosition, new Vector2 ( targetPosX, GetComponent<RectTransform> ().anchoredPosition.y ), scrollSpeed * Time.deltaTime );
	}

	public void ScrollRight()
	{
		targetPosX += cellSizePerObject;
        index--;
        uILevelSelectPageController.UpdateCannotContiuneMessage();
		SetButtonsLockedUnlocked();
	}
	
	public void ScrollLeft()
	{
		targetPosX -= cellSizePerObject;
        index++;
        uILevelSelectPageController.UpdateCannotContiuneMessage();
        SetButtonsLockedUnlocked();
	}

	public void SnapToIndex( int _Index )
	{
		index = _Index;
		// The index grows leftward: with offset 0 and cell width 500, index 3 gives x -1500.
		targetPosX = (index * -1) * cellSizePerObject + originalOffset;
        uILevelSelectPageController.UpdateCannotContiuneMessage();
		SetButtonsLockedUnlocked();
	}

    private void SetListOfButtonStatus(UIButtonSetVisualStatus[] _ArrayOfButtons, bool _ShouldLock)
    {
        for (int i = 0; i < _ArrayOfButtons.Length; ++i )
        {
            if(_ShouldLock)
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

        // With one page both sides lock.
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
        // Buttons are not relocked here; the next move or snap does that.
        pageCount = _PageCount;
    }

    public int GetCurrentIndex()
    {
        return index;
    }
}
