/*
 * Sets an image sprite and tints an image and text to match the side of the current mission, read
 * from LevelManager's British-mission flag; any non-British mission uses germanType. Start applies
 * it once, and ChangeTeam can run again later, once Start has cached LevelManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChangeSpriteBasedOnMissionTeam : MonoBehaviour
{
    private LevelManager levelManager;

    public Image imageRenderer;
    public Text textRenderer;

    [System.Serializable]
    public class VisualTypeToChangeTo
    {
        public Sprite visualSprite;
        public bool changeTint = false;
        public Color visualColor;
    }

    public VisualTypeToChangeTo britishType;
    public VisualTypeToChangeTo germanType;

    // Use this for initialization
    void Start ()
    {
        levelManager = LevelManager.Instance;
        ChangeTeam();
    }
	
    public void ChangeTeam()
    {
        VisualTypeToChangeTo visualType;
        if (levelManager.GetIsBritishMission())
        {
            visualType = britishType;
        }
        else
        {
            visualType = germanType;
        }

        // A missing sprite keeps the current one; colours change only when changeTint is set.
        if(imageRenderer != null && visualType.visualSprite != null)
        {
            imageRenderer.sprite = visualType.visualSprite;
        }

        if(imageRenderer != null && visualType.changeTint)
        {
            imageRenderer.color = visualType.visualColor;
        }

        if (textRenderer != null && visualType.changeTint)
        {
            textRenderer.color = visualType.visualColor;
        }
    }
}
