/*
 * Counts down while the player is out of bounds, shows the rounded remaining seconds, and deals
 * damage equal to current health once the time runs out. Once the player is no longer alive the
 * state resets. The warning audio is muted while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerOutOfBoundsController : MonoBehaviour
{
	public float		  outOfBoundsDuration;
	public GameObject	  outOfBoundsDisplay;
	public Text			  outOfBoundsTimeLabel;
	public AudioSource	  outOfBoundsAudio;


	private bool		isOutOfBounds		= false;
	private float		elapsedOutOfBoundsTime = 0.0f;
	private HealthController healthController;
	// Use this for initialization 
	void Start()
	{
		healthController = GetComponent(typeof(HealthController)) as HealthController;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (isOutOfBounds)
		{
			elapsedOutOfBoundsTime += Time.deltaTime;

			if (outOfBoundsTimeLabel != null)
			{
				// With a duration of 10 and 3.4 seconds elapsed, Mathf.Round(6.6) shows "7".
				outOfBoundsTimeLabel.text = "" + Mathf.Round(outOfBoundsDuration - elapsedOutOfBoundsTime);
			}

			if (elapsedOutOfBoundsTime >= outOfBoundsDuration)
			{
				healthController.Damage(healthController.GetCurrentHealth(), null, Vector3.zero, Vector3.up, 0.0f, false, false);
			}
				
			if (!healthController.IsAlive())
			{
				SetIsOutOfBounds(false);
			}

			if (outOfBoundsAudio!=null)
			{
				outOfBoundsAudio.volume = GameManager.Instance.IsGamePaused()?0.0f:1.0f;
			}

		}
	}

	/// <summary>
	/// Acts only on a real change, so repeated true calls do not restart the countdown; each change
	/// resets the elapsed time to zero.
	/// </summary>
	public void SetIsOutOfBounds(bool _outOfBounds)
	{
		if (_outOfBounds != isOutOfBounds)
		{
			isOutOfBounds = _outOfBounds;
			outOfBoundsDisplay.SetActive(isOutOfBounds);
			elapsedOutOfBoundsTime	 =	0.0f;
		}
	}
}
