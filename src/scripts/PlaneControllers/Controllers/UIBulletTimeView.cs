/*
 * Shows bullet-time charge as a fill bar, a sparkle moved along the bar and a whole-number percent
 * label. Once charge is full and bullet time is not running, it swaps that display for an
 * activation button. Visuals update only when the charge value changes, and the label only when
 * its rounded percent changes. ActivateBulletTime switches bullet time on and restores the charge
 * display.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBulletTimeView : MonoBehaviour {

    public GameObject chargeDisplay;
    public RectTransform parentRect;
    public RectTransform sparkleRect;
    public Image fillImage;
    public Text percentLabel;

    public GameObject button;

    public Animator aniamtor;

    TimeManager timeManager;

    float prevCharge;
    bool   bulletTimeReady;
    Vector2 bounds;
    int prevText = -1;

	// Use this for initialization
	void Start () 
    {
        timeManager = TimeManager.Instance;
        prevCharge = -1f;
        prevText = -1;
        chargeDisplay.SetActive(true);
        button.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
    {
        float charge = GetCurCharge();
        if(charge != prevCharge)
        {
            prevCharge = charge;
            //update visual
            fillImage.fillAmount = charge;

            // The sparkle's x is charge times bar width, so 0.25 on a 400-wide bar sits at 100.
            bounds.x = charge * parentRect.sizeDelta.x;
            bounds.y = 0f;

            sparkleRect.anchoredPosition = bounds;
            int percentInt = Mathf.RoundToInt(charge * 100);
            if (percentInt != prevText)
            {
                prevText = percentInt;
                percentLabel.text = string.Empty + percentInt + "%";
            }

            // bulletTimeReady stops the button intro from replaying on later changes until
            // ActivateBulletTime clears it.
            if(IsBulletTimeAllowed() && !bulletTimeReady)
            {
                ShowButton();
            }
        }
	}

    public void ShowButton()
    {
        chargeDisplay.SetActive(false);
        button.SetActive(true);
        aniamtor.Play("BulletTime_Explosion");
        bulletTimeReady = true;

        if(!MissionManager.Instance.GetMissionComplete())
            TutorialManager.Instance.ShowTutorial(TutorialIdentifier.bulletTimeActive);
    }

    public float GetCurCharge()
    {
        return timeManager.GetBulletTimeChargePercent();
    }

    public bool IsBulletTimeAllowed()
    {
        return GetCurCharge() >= 1f && !timeManager.IsInBulletTime();
    }

    public void ActivateBulletTime()
    {
        if (!IsBulletTimeAllowed())
            return;

        chargeDisplay.SetActive(true);
        button.SetActive(false);

        timeManager.SetBulletTime(true);
        bulletTimeReady = false;
    }

}
