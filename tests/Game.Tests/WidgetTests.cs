using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WidgetTests : GameTest
{
    [Fact]
    public void J102_FillIsShownAsPercent()
    {
        GameObject go = new GameObject("Fill");
        Image image = new GameObject("Image").AddComponent<Image>();
        Text text = new GameObject("Text").AddComponent<Text>();
        FillRateNumToText fill = go.AddComponent<FillRateNumToText>();
        fill.fillImage = image;
        fill.textDisplay = text;
        image.fillAmount = 0.374f;
        EngineHost.RunFrame();
        Assert.Equal("37%", text.text);
    }

    [Fact]
    public void J57_ControlsMoveToTheChosenSide()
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
        Assert.Equal(-300f, location.rectTransform.anchoredPosition.x);
    }
}
