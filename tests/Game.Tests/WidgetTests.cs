/*
 * Checks that a UI control configured with a right-side and a left-side position moves between
 * them, taking the chosen side's position and anchor.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WidgetTests : GameTest
{
    [Fact]
    public void ControlsMoveToTheChosenSide()
    {
        UISetLocationOfObject location = new GameObject("Stick").AddComponent<UISetLocationOfObject>();
        location.rectTransform = location.gameObject.AddComponent<RectTransform>();
        location.rightSide.position = new Vector2(300, 120);
        location.rightSide.AnchorMin = new Vector2(1, 0);
        location.leftSide.position = new Vector2(-300, 120);
        location.GoToRightSide();
        Assert.Equal(300f, location.rectTransform.anchoredPosition.x);
        Assert.Equal(1f, location.rectTransform.anchorMin.x);
        location.GoToLeftSide();
        // After switching back, only the x position is checked.
        Assert.Equal(-300f, location.rectTransform.anchoredPosition.x);
    }
}
