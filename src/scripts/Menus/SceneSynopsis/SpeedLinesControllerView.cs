using UnityEngine;

public class SpeedLinesControllerView : MonoBehaviour
{
    public Animator animator;
    
    PlayerInputManager playerInputManager;

    public CanvasGroup canvasGroup; //used to fade in alpha mainly as a result of player speed
    public GameObject speedLinesObject; //used to toggle speed lines on and off

    // Use this for initialization
    void Start()
    {
        playerInputManager = PlayerInputManager.Instance;
    }
	
    public float speedToShowSpeedLines = 0.6f;

	// Update is called once per frame
	void Update ()
    {
        float speedValue = playerInputManager.GetAxisState(PlayerInputAxisType.SPEED_MODIFIER);

        float maxSpeed = 1.0f;

        float percentage = (speedValue - speedToShowSpeedLines) / (maxSpeed - speedToShowSpeedLines);

        if(percentage > 0)
        {
            canvasGroup.alpha = Mathf.Lerp(0, 1.0f, percentage);
            animator.speed = percentage + 0.5f;
        }
        else
        {
            canvasGroup.alpha = 0;
        }

        speedLinesObject.SetActive(canvasGroup.alpha > 0.01f);
    }
}
