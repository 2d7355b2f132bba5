/*
 * Shows a notification by setting the label, activating the object and replaying the alert
 * animation; TurnOffObjectFromAnimation hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINotificationController : MonoBehaviour
{
	public Text label;
	public Animator animator;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void DisplayNotification(string _text)
	{
		label.text = _text;
		gameObject.SetActive(true);
		// A normalized time of 0 restarts the clip from its beginning.
		animator.Play("Notification_Alert", -1, 0.0f);
	}

	public void TurnOffObjectFromAnimation()
	{
		gameObject.SetActive(false);
	}
}
