/*
 * Fills one achievement row on the results screen; post-game rewards hide the count text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResultScreenAchievementIcon : MonoBehaviour
{
	public Text displayName;
	public Text amountOfTimeAchieved;
	public Text xPEarned;
	public Image displayImage;


	// Use this for initialization
	void Start ()
	{
		


	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// UIResultScreenTotal calls this right after instantiating the row, passing name, count, XP
	/// and icon.
	/// </summary>
	public void InitAchievement (string _DisplayName, int _AmountOfTimeAchieved, int _XPEarned, Sprite _DisplayImage, bool _IsPostGameReward)
	{
		amountOfTimeAchieved.enabled = !_IsPostGameReward;
		displayName.text = _DisplayName;
		amountOfTimeAchieved.text = _AmountOfTimeAchieved.ToString ();
		xPEarned.text = _XPEarned.ToString () + " xp";
		displayImage.sprite = _DisplayImage;

	}
}
