/*
 * Moves a RectTransform between two serialized layouts, a right side and a left side. Each layout
 * holds anchored position, size and anchors. The two public methods just choose which layout to
 * apply.
 */
using System;
using UnityEngine;

public class UISetLocationOfObject : MonoBehaviour
{
    [Serializable]
    public class LocationData
    {
        public Vector2 position;
        /// <summary>
        /// This value is applied to sizeDelta.
        /// </summary>
        public Vector2 widthHeigth;
        public Vector2 AnchorMin;
        public Vector2 AnchorMax;
    }

    public RectTransform rectTransform;

    public LocationData rightSide;
    public LocationData leftSide;


    public void GoToRightSide()
    {
        GoToLocation ( rightSide );
    }

    public void GoToLeftSide()
    {
        GoToLocation ( leftSide );
    }

    /// <summary>
    /// Copies all four values onto rectTransform in one call, with no transition. An unassigned
    /// rectTransform or a null layout throws.
    /// </summary>
    void GoToLocation( LocationData _TargetSide )
    {
        rectTransform.anchoredPosition = _TargetSide.position;
        rectTransform.sizeDelta = _TargetSide.widthHeigth;
        rectTransform.anchorMin = _TargetSide.AnchorMin;
        rectTransform.anchorMax = _TargetSide.AnchorMax;
    }
}
