/*
 * Moves a plane forward on every physics step and turns it from stored input, using one of two
 * control schemes picked from GameSettings. StepMovementPro rotates the root transform directly.
 * StepMovement steers the root and shows bank and barrel rolls on a separate rollTransform. Other
 * components drive it through SetInputValues, StartRoll, SetAutoAimTarget and SetBulletTimeDelta.
 * Both schemes read speeds from a shared PlaneParameters object, which must be supplied or created
 * through GetPlaneParameters before any rotation runs. Each scheme smooths input into
 * targetValues, can pull the nose toward an auto-aim target, shakes the camera for the player, and
 * scales forward motion and roll progress by the bullet-time factor.
 */
using UnityEngine;

/// <summary>
/// Speed and turn settings for one plane. Speeds are world units per second, since position
/// advances by speed times delta time. turnSpeed is degrees per second at full input.
/// </summary>
public class PlaneParameters
{
    public float startMoveSpeed = 15.0f;
    public float minMoveSpeed = 5.0f;
    public float maxMoveSpeed = 55.0f;
    public float currentMoveSpeed = 15.0f;
    public float turnSpeed = 20.0f;
}

public class PlaneMovementController : MonoBehaviour
{
    //Movement values
    private Vector3 rawInputValues;
    /// <summary>
    /// Smoothed copy of rawInputValues that the movement steps actually use. In both schemes x
    /// becomes rotation about the local X axis. y becomes roll in the pro scheme and rotation about
    /// local Y in the old one.
    /// </summary>
    private Vector3 targetValues;

    public float maxZRotation = 50.0f;
    public Transform rollTransform;
    public AnimationCurve rollCurve;
    /// <summary>
    /// Compared with the dot product of the visual up axis and world down. 0.25 means the plane
    /// counts as flipped once it is tipped more than roughly 104 degrees from upright.
    /// </summary>
    public float flipThreshold = 0.25f;

    //Response Values
    public float planeResponsiveness = 10.0f;
    public float rollSpeed = 180.0f;
    /// <summary>
    /// Start replaces these with their reciprocals, so after Start they hold 1/50 = 0.02 rather
    /// than 50.
    /// </summary>
    [HideInInspector] public float xDampening = 50.0f;
    [HideInInspector] public float yDampening = 50.0f;
    private float yInversion = 1.0f;
    private float xInversion = -1.0f;
    public float ySensitivity = 5.0f;
    public float xSensitivity = 5.0f;

    public float autoAimIntensity;
    public float proAutoAimIntensity;
    private float baseAutoAimIntensity;
    private float autoAimDistanceMod = 1.0f;

    public float FallShakeAngleRange = 30.0f;
    public float fallShakeFalloff = 0.5f;
    public float fallShakeAcceleration = 0.1f;
    public float maxFallShakeAmount = 1.0f;

    public float maxSpeedShakeSpeed = 0.04f;

    public UIJoystickController joystickController;

    private float bulletTimeDelta = 1.0f;
    private bool bulletTimeLockRotation = false;


    /// <summary>
    /// Speed modifier (value in range [0,1]).
    /// Internally the value is clamped to [0,1] range (invalid values are clamped).
    /// </summary>
    /// <value>The speed mod.</value>
    public float DefaultSpeedMod {
        get
        {
            return defaultSpeedMod;
        }
        set
        {
            defaultSpeedMod = Mathf.Clamp(value, 0.0f, 1.0f);
        }
    }
    private float defaultSpeedMod = 1.0f;

    private HealthController healthController;
    PlaneEffectsController effectsController;
    PlaneSpeedController speedController;
    PlaneManeuverController maneuverController;

    private bool isRolling = false;
    /// <summary>
    /// Degrees rolled so far in the current barrel roll, counted upward only. rollDirection carries
    /// the sign and rollTargetAngle marks where the roll ends.
    /// </summary>
    private float rollAngle = 0.0f;
    private float rollTargetAngle = 0.0f;
    private float rollDirection = 0.0f;
    private bool rollStartedFlipped;

    private bool isPlayer;

    private PlaneParameters planeParameters;
    private bool rotationWasSet;
    public GameObject autoAimController;

    private float startRoll;
    float[] autoAimRollHistory;
    float autoAimTotal = 0.0f;
    int autoAimHistoryIndex;

    float correctionElapsedTime = 0.0f;

    void Start()
    {
        // With the Leadshot difficulty mod active, proAutoAimIntensity replaces the inspector
        // autoAimIntensity. The chosen value is also kept in baseAutoAimIntensity, which
        // GetBaseAutoAimIntensity returns.
        autoAimIntensity = baseAutoAimIntensity = GameSettings.Instance.IsDifficultyModActive(DifficultyModType.Leadshot) ? proAutoAimIntensity : autoAimIntensity;
        healthController = GetComponent<HealthController>();
        effectsController = GetComponent<PlaneEffectsController>();
        speedController = GetComponent<PlaneSpeedController>();
        maneuverController = GetComponent<PlaneManeuverController>();
        isPlayer = GetComponent<PlayerInputController>() != null;

        // Stores reciprocals, for example 50 becomes 0.02.
        xDampening = 1.0f / xDampening;
        yDampening = 1.0f / yDampening;
    }

    /// <summary>
    /// Creates a default object on first call so callers always get a shared instance. Until one
    /// exists, the rotation part of both movement steps is skipped.
    /// </summary>
    public PlaneParameters GetPlaneParameters()
    {
        if(planeParameters == null)
        {
            planeParameters = new PlaneParameters();
        }

        return planeParameters;
    }

    /// <summary>
    /// Stores the caller's object by reference, so later edits the caller makes to it reach this
    /// controller.
    /// </summary>
    public void SetPlaneParameters(PlaneParameters _params)
    {
        planeParameters = _params;
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so every amount computed
        // below is per physics step.
        if(GameSettings.Instance.ControlScheme == ControlScheme.OLD_SCHOOL)
        {
            StepMovement();
        }
        else
        {
            StepMovementPro();
        }
    }

    public float GetBaseAutoAimIntensity()
    {
        return baseAutoAimIntensity;
    }

    public void ResetValues()
    {
        // Zeroes input and copies that zero into targetValues so no smoothed input carries over.
        // Requires planeParameters to be set and Start to have run, because it writes to
        // speedController.
        SetInputValues(Vector3.zero);
        planeParameters.currentMoveSpeed = planeParameters.startMoveSpeed;
        speedController.SpeedMod = 0.5f;
        targetValues = rawInputValues;
    }

    public void SetInputValues(Vector3 _input)
    {
        rawInputValues = _input;
    }

    public Vector3 GetInputValues()
    {
        return rawInputValues;
    }

    public void ResetRotation(bool _flipTempRoll = false)
    {
        rotationWasSet = false;
    }

    public void SetAutoAimTarget(GameObject _target)
    {
        autoAimController = _target;
    }

    public void SetAutoAimDistanceMod(float _mod)
    {
        autoAimDistanceMod = _mod;
    }

    void StepMovementPro()
    {
        if (!bulletTimeLockRotation && planeParameters != null && Time.deltaTime > .0001)
        {
            // Tilt input is used as is. Controller input is eased at half the rate of other input:
            // with planeResponsiveness 10 and a 0.02 s step, the blend factor is 0.1 for a
            // controller and 0.2 otherwise.
            targetValues = (PlayerInputManager.Instance.ActiveInputType() ==PlayerInputType.TILT)? rawInputValues : (PlayerInputManager.Instance.ActiveInputType() == PlayerInputType.CONTROLLER) ? Vector3.Lerp(targetValues, rawInputValues, Time.deltaTime * planeResponsiveness * 0.5f) : Vector3.Lerp(targetValues, rawInputValues, Time.deltaTime * planeResponsiveness);

            float roll = targetValues.y * yInversion * rollSpeed * 0.5f * Time.deltaTime;

            float steer = -targetValues.x * xInversion * planeParameters.turnSpeed * Time.deltaTime;
            // Falls from 1 with no horizontal input to 0 at full input, so the level-seeking term
            // below fades out while the player steers.
            float adjust = 1.0f - Mathf.Abs(targetValues.x);

            float flipAmount = 0.0f;

            //Dot product to determine how "up" the plane is to world up
            float dot = Vector3.Dot(this.transform.up, Vector3.up);
            // Works out to 1 - |dot|: 0 when level or fully inverted, 1 when the wings are
            // vertical.
            if (dot < 0.0f)
            {
                flipAmount = 1.0f + dot;
            }
            else
            {
                flipAmount = 1.0f - dot;
            }

            // Example: wings vertical, no horizontal input, turnSpeed 20 and a 0.02 s step add
            // -0.4 degrees of X rotation this step.
            steer += -flipAmount * adjust * yInversion * planeParameters.turnSpeed * Time.deltaTime;

            // During a barrel roll, the input roll is replaced by a fixed-rate roll scaled by
            // bullet time. The angle accumulates unsigned and gets its sign afterwards. Once it
            // reaches rollTargetAngle, the roll ends and invincibility is switched off.
            if (isRolling)
            {
                roll = rollSpeed * (Time.deltaTime * bulletTimeDelta);
                rollAngle += roll;
                roll *= rollDirection;
                if (rollAngle >= rollTargetAngle)
                {
                    isRolling = false;
                    healthController.SetInvincible(false);
                }
            }

            transform.Rotate(steer, 0.0f, roll);

            // Turns toward the target by at most distanceMod × intensity × turnSpeed × delta
            // degrees, keeping the current up. For example, 1 × 0.5 × 20 × 0.02 = 0.2 degrees per
            // step.
            if (autoAimController != null)
            {
                transform.rotation = Quaternion.RotateTowards(
                    transform.rotation,
                    Quaternion.LookRotation(autoAimController.transform.position - transform.position, transform.up),
                    autoAimDistanceMod * autoAimIntensity * planeParameters.turnSpeed * Time.deltaTime);
            }
        }

        if (isPlayer)
        {
            // Fall shake applies while the nose points within FallShakeAngleRange degrees of
            // straight down. Its size scales with the fraction of max speed.
            float angle = Vector3.Angle(transform.forward, Vector3.down);
            if (angle < FallShakeAngleRange)
            {
                CameraFollowController.Instance.ShakeCameraAccelerated(fallShakeAcceleration, fallShakeFalloff, maxFallShakeAmount * (planeParameters.currentMoveSpeed / planeParameters.maxMoveSpeed));
            }

            // Maps 80% to 100% of max speed onto 0 to 1 and does not clamp the result. For
            // example, 44 of 55 gives 0 and 55 of 55 gives 1.
            float percentOfMaxSpeed = (planeParameters.currentMoveSpeed / planeParameters.maxMoveSpeed - 0.8f) / (1.0f - 0.8f);

            CameraFollowController.Instance.ShakeCameraAccelerated(maxSpeedShakeSpeed, maxSpeedShakeSpeed, percentOfMaxSpeed * maxSpeedShakeSpeed);

        }

        // Forward motion continues even while rotation is locked for bullet time, slowed by
        // bulletTimeDelta.
        transform.position += transform.forward * planeParameters.currentMoveSpeed * (Time.deltaTime * bulletTimeDelta);
        effectsController.SetWingTrailAlpha(Mathf.Abs(targetValues.y));
    }

    void StepMovement()
    {
        if (!bulletTimeLockRotation  && Time.deltaTime > .0001)
        {
            if(planeParameters == null)
            {
                return;
            }

            // After ResetRotation clears rotationWasSet, smoothing restarts from zero input on the
            // next step.
            if (!rotationWasSet)
            {
                rotationWasSet = true;
                targetValues = Vector2.zero;
            }

            targetValues = (PlayerInputManager.Instance.ActiveInputType() == PlayerInputType.TILT) ? rawInputValues : (PlayerInputManager.Instance.ActiveInputType() == PlayerInputType.CONTROLLER) ? Vector3.Lerp(targetValues, rawInputValues, Time.deltaTime * planeResponsiveness * 0.5f) : Vector3.Lerp(targetValues, rawInputValues, Time.deltaTime * planeResponsiveness);

            // Horizontal input becomes rotation about local X. Its sign is reversed when startRoll
            // is between 90 and 270 degrees in magnitude.
            float steer = targetValues.x * yInversion * ((Mathf.Abs(startRoll) >= 90.0f && Mathf.Abs(startRoll) <= 270.0f) ? -1.0f : 1.0f) * planeParameters.turnSpeed * Time.deltaTime;

            // Vertical input rotates about local Y, and xInversion turns positive y into a
            // negative angle.
            float climb = targetValues.y * xInversion * planeParameters.turnSpeed * Time.deltaTime;

            float roll = 0.0f;
            // The root is never rolled here, because roll stays 0. Bank is shown on rollTransform
            // instead, as startRoll plus up to maxZRotation in the direction of y. For example, y
            // = -0.5 with maxZRotation 50 gives -25 degrees.
            float targetRoll = this.startRoll + Mathf.Lerp(0.0f, maxZRotation, Mathf.Abs(targetValues.y)) * Mathf.Sign(targetValues.y);
            
            if(isRolling)
            {
                rollAngle += rollSpeed * (Time.deltaTime * bulletTimeDelta);
                // rollCurve maps roll progress from 0 to 1 onto a fraction of the roll. Halfway
                // through a 360 degree roll, this adds curve(0.5) × 360 × rollDirection degrees to
                // the visual bank.
                targetRoll += rollCurve.Evaluate(rollAngle / rollTargetAngle) * rollTargetAngle * rollDirection;
                if(rollAngle >= rollTargetAngle)
                {
                    isRolling = false;
                    healthController.SetInvincible(false);

                    // A roll started upside down covers only 180 degrees. On its final step it
                    // adds half turns on both X and Y to the Rotate call below.
                    if(rollStartedFlipped)
                    {
                        steer -= 180.0f;
                        climb += 180.0f;
                    }
                }
            }

            transform.Rotate(new Vector3(steer,climb,roll));

            if(autoAimController != null)
            {
                transform.rotation = Quaternion.RotateTowards(
                    transform.rotation,
                    Quaternion.LookRotation(autoAimController.transform.position - transform.position, transform.up),
                    autoAimDistanceMod * autoAimIntensity * planeParameters.turnSpeed * Time.deltaTime);
            }

            // Auto-level runs when no maneuver is playing and input is near zero (squared length
            // up to 0.06, about 0.245 in length). It slerps the root's Z toward 0, or toward 180
            // when flipped, keeping X and Y. The blend factor grows with idle time and reaches the
            // target after one second. Any input or maneuver resets the timer.
            if (!maneuverController.IsPerforming() && rawInputValues.sqrMagnitude <= 0.06f)
            {
                correctionElapsedTime += Time.deltaTime;

                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, IsPlaneFlipped() ? 180.0f : 0.0f) , correctionElapsedTime / 1.0f);
            }
            else
            {
                correctionElapsedTime = 0.0f;
            }

            // Overwrites the child's local rotation on every step with the computed bank.
            rollTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, targetRoll);
        }        

        if (isPlayer)
        {
            float angle = Vector3.Angle(transform.forward, Vector3.down);
            if (angle < FallShakeAngleRange)
            {
                CameraFollowController.Instance.ShakeCameraAccelerated(fallShakeAcceleration, fallShakeFalloff, maxFallShakeAmount * (planeParameters.currentMoveSpeed / planeParameters.maxMoveSpeed));
            }

            float percentOfMaxSpeed = (planeParameters.currentMoveSpeed / planeParameters.maxMoveSpeed - 0.8f) / (1.0f - 0.8f);

            CameraFollowController.Instance.ShakeCameraAccelerated(maxSpeedShakeSpeed, maxSpeedShakeSpeed, percentOfMaxSpeed * maxSpeedShakeSpeed);

        }

        transform.position += transform.forward * planeParameters.currentMoveSpeed * (Time.deltaTime * bulletTimeDelta);
        effectsController.SetWingTrailAlpha(Mathf.Abs(targetValues.y));
    }

    /// <summary>
    /// Wraps by a single turn only: 400 gives 40, -400 gives -40, 800 gives 440.
    /// </summary>
    public float ClampAngle(float _angle)
    {
        if (_angle >= 360.0f)
        {
            return _angle - 360.0f;
        }
        else if (_angle <= -360.0f)
        {
            return _angle + 360.0f;
        }
        else
        {
            return _angle;
        }

    }

 

    public bool IsPlaneFlipped()
    {
        // Reads the visual rollTransform, so bank and barrel-roll poses shown there count toward
        // being flipped.
        return Vector3.Dot(rollTransform.up, Vector3.down) > flipThreshold;
    }

    public void StartRoll(bool _toRight)
    {
        // Calls made while a roll is in progress are ignored. Right rolls use direction -1, and
        // the target is 180 degrees when flipped, 360 otherwise.
        if(!isRolling)
        {
            rollDirection = _toRight ? -1.0f : 1.0f;
            rollAngle = 0.0f;
            rollStartedFlipped = IsPlaneFlipped();
            rollTargetAngle = IsPlaneFlipped() ? 180.0f : 360.0f;
            isRolling = true;
        }
    }

    public bool IsRolling()
    {
        return isRolling;
    }


    /// <summary>
    /// Set the Plane's rotation and movement speed delta
    /// </summary>
    /// <param name="BulletTimeDelta"></param>
    /// <param name="BulletTimeLockRotation"></param>
    public void SetBulletTimeDelta(float BulletTimeDelta, bool BulletTimeLockRotation)
    {
        // Fetched here when still null, for example if this runs before Start.
        if (maneuverController == null)
        {
            maneuverController = GetComponent<PlaneManeuverController>();
        }


        // The factor scales forward motion and barrel-roll speed and is forwarded to the maneuver
        // controller. The lock stops steering, auto-aim, auto-level and the visual bank update.
        bulletTimeDelta = BulletTimeDelta;
        bulletTimeLockRotation = BulletTimeLockRotation;
        maneuverController.SetBulletTimeModifier(BulletTimeDelta);
    }
}
