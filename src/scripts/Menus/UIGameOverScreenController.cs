/*
 * Runs game over as a coroutine. It hides the HUD, disables UI canvases, shows the clear-gameplay
 * menu and switches to the death camera. After a real-time wait it shows the game-over menu, plays
 * its intro, sets the time lerp target to zero, stops music and reports mission stats with false.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIGameOverScreenController : MonoBehaviour
{    
    public Animator animator;

    UIManager uIManager;
    TimeManager timeManager;
    MusicManager musicManager;
    CameraFollowController cameraFollowController;

    bool hasInit;
    public float timerWatchDeadPlayer = 3.0f;
	
    // Use this for initialization
	void Start () 
    {

        Init();
	}

    void Init()
    {
        uIManager = UIManager.Instance;
        timeManager = TimeManager.Instance;
        musicManager = MusicManager.Instance;
        cameraFollowController = GameObject.FindObjectOfType<CameraFollowController>();
        hasInit = true;
    }

    public IEnumerator BeginGameOver()
    {
        // BeginGameOver may run before Start, so it fills the manager references itself when
        // needed.
        if (!hasInit)
        {
            Init();
        }

        UIManager.Instance.SetEnabledUIMenu("HUD", false);
        PlayerInputManager.Instance.DisableAllCanvases(); //Disable all selectable items in the UI

        uIManager.ActivateUIMenu("ClearGameplay");

        cameraFollowController.SetDeathCam();

        // A realtime wait is unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(timerWatchDeadPlayer);

        uIManager.ActivateUIMenu("GameOver");

        animator.Play("GameOverPlane_Intro");
        timeManager.SetTargetLerpTimeNum(0.0f);
        musicManager.StopMusic();


        MissionStatsManager.Instance.ReportMissionStats(false);
    }
}
