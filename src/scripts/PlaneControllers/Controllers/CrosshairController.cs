/*
 * Places a UI crosshair, each physics step, on the screen point that the player's weapon 0 bullets
 * reach, and decides whether it is on target. Two forward raycasts from the plane drive it. The
 * sticky-aim ray picks the auto-aim target for the movement controller and, after resting on one
 * AI long enough, eases the throttle toward a follow speed. The shooting ray sets the on-target
 * colour and the hit exposed to callers. FixedUpdate computes the target canvas position and
 * LateUpdate eases the RectTransform toward it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosshairController : MonoBehaviour
{
	/// <summary>
	/// stickyAimEnabled is forced true in Start; only outside writes can turn it off, which leaves
	/// auto-aim to bullet time alone.
	/// </summary>
	[HideInInspector]
	public bool stickyAimEnabled;

    /// <summary>
    /// all control throttle
    /// </summary>
    public bool autoThrottleEnabled;
	public float maxStickyAimRadius;
	public float movementRadius; //how far from screencentre the crosshair can move
    public float crosshairMoveSpeed;
    public float targetFollowDistance;
    public float maxFollowDistance;

    /// <summary>
    /// All control throttle
    /// </summary>
    public float maxFollowThrottle;

    public Camera targetCamera;
	public PlaneShootingController targetObject;
	public PlaneMovementController movementController;
    public UIThrottleController throttle;

    public float maxLeadDivergence;

    public LayerMask stickyAimLayer;
    public LayerMask shootingLayer;
    public RectTransform canvasRect;
    public Color idleColour;
    public Color onTargetColour;

    public float minScale;
    public float speedHoverDuration;
    public float proSpeedHoverDuration;
    /// <summary>
    /// Seconds for which the sticky ray has kept reporting the same controller, or the same absence
    /// of one; it resets to zero when that changes.
    /// </summary>
    float elapsedTargetTime;

    /// <summary>
    /// Canvas centre in canvas units; subtracting it turns a scaled screen point, measured from the
    /// bottom-left, into an offset from the centre.
    /// </summary>
    private Vector2 startPos;
    private bool startPosSet;
    private RectTransform myRect;
    private Vector2 targetPosition;
    /// <summary>
    /// Canvas size per screen pixel, computed once in Start; for example, a 1920-wide canvas on a
    /// 960-pixel screen gives x = 2.
    /// </summary>
    private Vector2 screenScale;
    private GameObject autoAimTarget;
    private bool isLockedOnTarget;
    private bool isBulletTime;
    private Image myImage;
    private RaycastHit lastShotHit;
    private PlaneStickyAimCollisionController stickyAimController;
    private PlaneStickyAimCollisionController lastTarget;

    void Start ()
	{
        myImage = GetComponent<Image>();
        myRect = GetComponent<RectTransform>();

		stickyAimEnabled = true;
        // With the FullThrottle mod active, auto throttle is off and the pro hover duration
        // replaces the normal one.
        autoThrottleEnabled = !GameSettings.Instance.IsDifficultyModActive(DifficultyModType.FullThrottle);
        if (GameSettings.Instance.IsDifficultyModActive(DifficultyModType.FullThrottle))
            speedHoverDuration = proSpeedHoverDuration;

        targetPosition = myRect.anchoredPosition;
        screenScale = new Vector2(canvasRect.rect.width/Screen.width, canvasRect.rect.height/Screen.height);

        startPos.x = canvasRect.rect.width * 0.5f;
        startPos.y = canvasRect.rect.height * 0.5f;
    }

    public void SetIsBulletTime(bool _enabled)
    {
        isBulletTime = _enabled;
    }

    void LateUpdate ()
    {
        // Moves a fraction crosshairMoveSpeed*deltaTime of the remaining gap each frame; speed 10
        // at 0.016 s closes 16%, and a factor above 1 is clamped, so the crosshair snaps to the
        // target.
        myRect.anchoredPosition = Vector2.Lerp(myRect.anchoredPosition, targetPosition, crosshairMoveSpeed*Time.deltaTime);
	}

	void FixedUpdate ()
    {
        // The default point is the screen projection of the spot straight ahead at weapon 0's
        // maximum bullet range.
        Vector2 mousePosition = targetCamera.WorldToScreenPoint(targetObject.transform.position + (targetObject.transform.forward * targetObject.weapons[0].maxBulletTravelDistance));

        RaycastHit stickyAimHit;
		bool hasStickyHit = Physics.Raycast(targetObject.transform.position, targetObject.transform.forward, out stickyAimHit, targetObject.weapons[0].maxBulletTravelDistance, stickyAimLayer.value);
        if(hasStickyHit)
        {
            stickyAimController = stickyAimHit.collider.GetComponent<PlaneStickyAimCollisionController>();
            stickyAimController.aiController.ConsiderLeading(targetObject.gameObject, 1.0f);
        }
        else
        {
            stickyAimController = null;
        }

        // The comparison includes null, so time also accrues while nothing is hit; the throttle
        // step below separately requires a non-null target.
        if(stickyAimController == lastTarget)
        {
            elapsedTargetTime += Time.deltaTime;
        }
        else
        {
            elapsedTargetTime = 0;
        }
        lastTarget = stickyAimController;
      
        if (stickyAimEnabled || isBulletTime)
        {            
            float distanceMod = 1f;

            if (hasStickyHit)
            {
                // With sticky aim on, the controller's designated sticky target is used; in bullet
                // time with sticky aim off, the hit collider itself is used.
                autoAimTarget = stickyAimEnabled ? stickyAimController.stickyAimTarget.gameObject : stickyAimHit.collider.gameObject;
                
                // Falls linearly with hit distance: a hit at 300 of 1000 range gives 0.7. In
                // bullet time it stays 1.
                distanceMod = isBulletTime? 1f : 1f - (stickyAimHit.distance / targetObject.weapons[0].maxBulletTravelDistance);                
            }
            else
            {
                autoAimTarget = null;
            }
            movementController.SetAutoAimTarget(autoAimTarget);
            movementController.SetAutoAimDistanceMod(distanceMod);
        }
        else
        {
            autoAimTarget = null;
            movementController.SetAutoAimTarget(null);
        }

        // Auto throttle acts only after resting on the same AI target for speedHoverDuration, and
        // only while throttle.WasActive() is false.
        if (elapsedTargetTime >= speedHoverDuration && stickyAimController != null && stickyAimController.aiController != null && throttle.WasActive() == false)
        {
            float distanceToTarget = Vector3.Distance(movementController.transform.position, stickyAimController.transform.position);
            if (distanceToTarget <= maxFollowDistance && autoThrottleEnabled)
            {               
                float currentThrottle = throttle.CalculateThrottleForSpeed(stickyAimController.aiController.GetPlaneParameters().currentMoveSpeed);
                // lerper is 0 at targetFollowDistance, 1 at maxFollowDistance and negative when
                // closer. With 20 and 100, a distance of 60 gives 0.5, moving halfway from the
                // speed-matching throttle to maxFollowThrottle. A distance of 10 gives -0.125,
                // cutting the matching throttle by 12.5%.
                float lerper = (distanceToTarget-targetFollowDistance)/(maxFollowDistance-targetFollowDistance);
                if(distanceToTarget > targetFollowDistance)
                {
                    currentThrottle += (maxFollowThrottle-currentThrottle) * lerper;
                }
                else if(distanceToTarget < targetFollowDistance)
                {
                    currentThrottle += currentThrottle * lerper;
                }

                // MoveTowards caps the change at 0.75 per second; a snapping throttle receives the
                // value as its idle value, otherwise as its throttle value.
                if(throttle.snapToDifferentSpeeds)
                    throttle.SetIdleValue(Mathf.MoveTowards(throttle.GetThrottleValue(), currentThrottle, 0.75f * Time.deltaTime), true);
                else
                    throttle.SetThrottleValue(Mathf.MoveTowards(throttle.GetThrottleValue(), currentThrottle, 0.75f * Time.deltaTime), true);
            }
        }

        // On a shooting-layer hit straight ahead, the crosshair is pulled in to the hit distance,
        // but only when an auto-aim target exists.
        if (Physics.Raycast(targetObject.transform.position, targetObject.transform.forward, out lastShotHit, targetObject.weapons[0].maxBulletTravelDistance, shootingLayer.value))
		{
            mousePosition = (autoAimTarget != null) ? targetCamera.WorldToScreenPoint(targetObject.transform.position + (targetObject.transform.forward * lastShotHit.distance)) : mousePosition;
            isLockedOnTarget = true;
            myImage.color = onTargetColour;
        }
		else
		{
            // Otherwise a camera ray through the crosshair's current position is tested, so the
            // crosshair can still turn on-target where it has drifted.
            if (Physics.Raycast(targetCamera.ScreenPointToRay(myRect.position), out lastShotHit, targetObject.weapons[0].maxBulletTravelDistance, shootingLayer.value))
            {
                isLockedOnTarget = true;
                myImage.color = onTargetColour;
            }
            else
            {
                isLockedOnTarget = false;
                myImage.color = idleColour;
            }
		}

        // Converts screen pixels to canvas units before offsetting from the centre.
        mousePosition = Vector2.Scale(mousePosition, screenScale);
        targetPosition = mousePosition - startPos;
    }

    public bool IsLockedOnTarget()
    {
        return isLockedOnTarget;
    }

    public RaycastHit GetLastShotHit()
    {
        return lastShotHit;
    }
    
    public void ShouldHideCrosshair(bool _HideCrosshair)
    {
        this.gameObject.SetActive(!_HideCrosshair);
    }

    public bool IsCrosshairActive()
    {
        return this.gameObject.activeInHierarchy;
    }
}
