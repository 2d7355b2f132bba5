/*
 * Shows the current mission's title: LevelManager decides whether the British or German mission
 * label is translated, and the mission number is appended to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayMissionName : MonoBehaviour
{
	private LevelManager levelManger;

	public Text displayText;
	public LanguageManager languageManager;

	public string britishKey = "British Mission #";
	public string germanKey = "German Mission #";

    void Start()
    {
		// DisplayName depends on these instances, so it has to be called after Start.
		levelManger = LevelManager.Instance;
		languageManager = LanguageManager.Instance;
    }

	public void DisplayName()
    {
		string missionName;
		if (levelManger.GetIsBritishMission())
		{
			missionName = languageManager.GetTranslation(britishKey);
		}
		else
		{
			missionName = languageManager.GetTranslation(germanKey);
		}

		displayText.text = missionName + levelManger.GetCurrentMissionNum();
    }
}
