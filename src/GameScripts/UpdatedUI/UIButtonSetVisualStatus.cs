using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets a button's look for one of four states: locked, new, unlocked or selected.
/// </summary>
public class UIButtonSetVisualStatus : MonoBehaviour
{
    /// <summary>
    /// Just 1 small testscript, changing more at the SAME TIME like 9 different imagess and more is as far as i know
    /// Not supported, or at least hard to script in... just so you know i didnt want to write A LOT of if statements... 
    /// </summary>

    public Button button;
    public Image displayImage;
    public Image newItemImage;
    public Image isLockedImage;
    public Image isSelectedImage;

    public bool dontDisableButtonWhenLocked = false;

    public void SetLocked()
    {
        SetVisual(false, false, false, true);
    }

    public void SetNew()
    {
        SetVisual(true, true, false, false);
    }

    public void SetUnlocked()
    {
        SetVisual(true, false, false, false);
    }

    public void SetSelected()
    {
        SetVisual(true, false, true, false);
    }

    private void SetVisual(bool Interactable, bool NewItem, bool isSelected, bool IsLocked)
    {
        // With dontDisableButtonWhenLocked set, interactable is never changed, in any state.
        if (!dontDisableButtonWhenLocked && button != null)
            button.interactable = Interactable;

        // Each missing image is skipped. Both the GameObject and the Image are toggled, so either
        // one alone cannot leave a stale badge visible.
        if (newItemImage != null)
        {
            newItemImage.gameObject.SetActive(NewItem);
            newItemImage.enabled = NewItem;
        }
        if (isSelectedImage != null)
        {
            isSelectedImage.gameObject.SetActive(isSelected);
            isSelectedImage.enabled = isSelected;
        }
        if (isLockedImage != null)
        {
            isLockedImage.gameObject.SetActive(IsLocked);
            isLockedImage.enabled = IsLocked;
        }
    }

    public void SetButtonDisplayThumbnail(Sprite displaySprite)
    {
        displayImage.sprite = displaySprite;
    }

    public void SetTintButtonDisplayThumbnail(Color ColorTint)
    {
        displayImage.color = ColorTint;
    }	

	/// <summary>
	/// Looks exactly like the locked state.
	/// </summary>
	public void SetDisabledNetwork ()
	{
		SetLocked ();
	}
}
