/*
 * Holds the pause flag and turns each change into a menu switch plus a time freeze or unfreeze,
 * using the UI and time managers cached in Start.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{

	private static GameManager instance;
	public bool gamePaused = false;

	private UIManager uIManager;
	private TimeManager timeManager;

	public static GameManager Instance
	{
		get
		{
			if(instance == null)
			{
				// try to find an instance of the script in the scene
				instance = GameObject.FindObjectOfType<GameManager>();
			}
			
			return instance;
		}
	}
	
	void Start()
	{
		instance = this;
		timeManager = TimeManager.Instance;
		uIManager = UIManager.Instance;
	}

	public void SetPause(bool GamePaused)
	{
		gamePaused = GamePaused;
		// Pausing shows the "Pause" menu and freezes time; resuming shows "HUD" and unfreezes.
		if(gamePaused)
		{
			uIManager.ActivateUIMenu("Pause");
			timeManager.SetTimeFreeze();
		}
		else
		{
			uIManager.ActivateUIMenu("HUD");
			timeManager.SetTimeUnFreeze();
		}
	}

	public bool IsGamePaused()
	{
		return gamePaused;
	}

	public void TogglePause()
	{
		SetPause(!gamePaused);
	}
}
