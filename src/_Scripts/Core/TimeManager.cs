using System.Collections.Generic;
using UnityEngine;

//
// Owns Time.timeScale (pause freeze, eased slow-downs) and the player's bullet time.
//
public class TimeManager : MonoBehaviour {

    // Singleton
    private static TimeManager instance;

    //
    // Inspector Settings
    //
    public float timeLerpSpeed = 3.0f; //how fast the time scale eases toward its target (per real second)
    public float bulletTimeSlowMotion = 0.3f; //speed of the AI planes during bullet time (the delta they are given)
    public float bulletTimeWorldTimeScale = 1.0f; //Time.timeScale during bullet time; 1 leaves the player at full speed
    public float defaultBulletTimeDuration = 3.0f; //used when no PlaneManager gives the plane values
    public float defaultBulletTimeChargeDuration = 0.0f; //seconds to charge on its own without plane values; 0 = only XP charges

    // Internals
    private float targetTimeScale = 1.0f;
    private bool isTimeFrozen;
    private bool isInBulletTime;
    private bool hasUsedBulletTime;
    private float bulletTimeCharge; //0..1
    private float bulletTimeDuration;
    private List<AIPlaneEntity> registeredAI = new List<AIPlaneEntity>();

    // Internal Cached References
    private PlaneManager planeManager;

    /// <summary>
    /// Access point to the time manager.
    /// </summary>
    public static TimeManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TimeManager>();
            }

            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        targetTimeScale = 1.0f;
        Time.timeScale = 1.0f;
    }

    void Start()
    {
        planeManager = PlaneManager.Instance;
    }

    void Update()
    {
        //Ease the time scale toward its target in real time, since the scale itself may be near 0.
        if (!isTimeFrozen)
        {
            float goal = GetEffectiveTargetTimeScale();
            if (Time.timeScale != goal)
            {
                float next = Mathf.Lerp(Time.timeScale, goal, timeLerpSpeed * Time.unscaledDeltaTime);
                if (Mathf.Abs(next - goal) < 0.01f)
                {
                    next = goal;
                }
                Time.timeScale = next;
            }
        }

        if (isInBulletTime)
        {
            //Drain the charge over the duration, in game time without the bullet time slow-down (a pause holds it).
            bulletTimeCharge -= Time.deltaTime / Mathf.Max(0.01f, bulletTimeWorldTimeScale) / bulletTimeDuration;
            if (bulletTimeCharge <= 0.0f)
            {
                bulletTimeCharge = 0.0f;
                SetBulletTime(false);
            }
        }
        else
        {
            //Charge on its own over the charge duration.
            float chargeDuration = GetBulletTimeChargeDuration();
            if (chargeDuration > 0.0f && bulletTimeCharge < 1.0f)
            {
                bulletTimeCharge = Mathf.Min(1.0f, bulletTimeCharge + Time.deltaTime / chargeDuration);
            }
        }
    }

    //
    // Time Scale
    //

    /// <summary>
    /// Stops time at once (pause, tutorials, controller lost).
    /// </summary>
    public void SetTimeFreeze()
    {
        isTimeFrozen = true;
        Time.timeScale = 0.0f;
    }

    /// <summary>
    /// Lifts a freeze and goes straight back to the current target time scale.
    /// </summary>
    public void SetTimeUnFreeze()
    {
        isTimeFrozen = false;
        Time.timeScale = GetEffectiveTargetTimeScale();
    }

    /// <summary>
    /// Eases the time scale toward the given target in real time; also lifts a freeze (easing from 0).
    /// </summary>
    public void SetTargetLerpTimeNum(float _target)
    {
        targetTimeScale = Mathf.Max(0.0f, _target);
        isTimeFrozen = false;
    }

    private float GetEffectiveTargetTimeScale()
    {
        if (isInBulletTime)
        {
            return targetTimeScale * bulletTimeWorldTimeScale;
        }
        return targetTimeScale;
    }

    //
    // Bullet Time
    //

    /// <summary>
    /// Starts bullet time (only with a full charge) or ends it.
    /// </summary>
    public void SetBulletTime(bool _isActive)
    {
        if (_isActive)
        {
            if (isInBulletTime || bulletTimeCharge < 1.0f)
            {
                return;
            }

            isInBulletTime = true;
            hasUsedBulletTime = true;
            bulletTimeCharge = 1.0f;
            bulletTimeDuration = GetBulletTimeDuration();
        }
        else
        {
            if (!isInBulletTime)
            {
                return;
            }

            isInBulletTime = false;
            bulletTimeCharge = 0.0f;
        }

        if (!isTimeFrozen)
        {
            Time.timeScale = GetEffectiveTargetTimeScale();
        }

        ApplyBulletTimeToAI();
        ApplyBulletTimeToPlayer();
    }

    /// <summary>
    /// Returns true while bullet time runs.
    /// </summary>
    public bool IsInBulletTime()
    {
        return isInBulletTime;
    }

    /// <summary>
    /// Returns the charge from 0 to 1 (1 = ready); during bullet time, what is left of it.
    /// </summary>
    public float GetBulletTimeChargePercent()
    {
        return bulletTimeCharge;
    }

    /// <summary>
    /// Adds a fraction of a full charge (XP awards). Ignored during bullet time.
    /// </summary>
    public void ModBulletTimeCharge(float _delta)
    {
        if (isInBulletTime)
        {
            return;
        }

        bulletTimeCharge = Mathf.Clamp(bulletTimeCharge + _delta, 0.0f, 1.0f);
    }

    /// <summary>
    /// Registers an AI plane to be slowed by bullet time, and gives it the current delta at once.
    /// </summary>
    public void RegisterAIMovement(AIPlaneEntity _ai)
    {
        if (_ai == null)
        {
            return;
        }

        if (!registeredAI.Contains(_ai))
        {
            registeredAI.Add(_ai);
        }

        _ai.SetBulletTimeDelta(GetBulletTimeDelta(), isInBulletTime);
    }

    /// <summary>
    /// True when the player never used bullet time in this mission.
    /// </summary>
    public bool DoesPlayerReceivesNoBulletTimeXPAward()
    {
        return !hasUsedBulletTime;
    }

    private float GetBulletTimeDelta()
    {
        return isInBulletTime ? bulletTimeSlowMotion : 1.0f;
    }

    private void ApplyBulletTimeToAI()
    {
        float delta = GetBulletTimeDelta();
        for (int i = registeredAI.Count - 1; i >= 0; i--)
        {
            if (registeredAI[i] == null)
            {
                registeredAI.RemoveAt(i);
                continue;
            }
            registeredAI[i].SetBulletTimeDelta(delta, isInBulletTime);
        }
    }

    private void ApplyBulletTimeToPlayer()
    {
        if (planeManager == null)
        {
            planeManager = PlaneManager.Instance;
        }
        if (planeManager == null || planeManager.GetPlayerPlane() == null)
        {
            return;
        }

        GameObject player = planeManager.GetPlayerPlane();

        PlaneShootingController shooting = player.GetComponent<PlaneShootingController>();
        CrosshairController crosshair = null;
        if (shooting != null)
        {
            shooting.SetIsCriticalBulletTime(isInBulletTime);
            crosshair = shooting.crosshairController;
        }
        if (crosshair == null)
        {
            crosshair = FindObjectOfType<CrosshairController>();
        }
        if (crosshair != null)
        {
            crosshair.SetIsBulletTime(isInBulletTime);
        }

        HealthController health = player.GetComponent<HealthController>();
        if (health != null)
        {
            health.SetBulletTimeInvincible(isInBulletTime);
        }
    }

    /// <summary>
    /// Seconds of bullet time: plane values' duration bounds by the pilot's BULLET_TIME skill.
    /// </summary>
    private float GetBulletTimeDuration()
    {
        if (planeManager == null)
        {
            planeManager = PlaneManager.Instance;
        }
        if (planeManager != null && planeManager.GetRawValues() != null)
        {
            Vector2 bounds = planeManager.GetRawValues().bulletTimeDurationBounds;
            float skill = (float)GameSettings.Instance.GetPilotSkillLevel(PilotSkillType.BULLET_TIME) /
                (float)GameSettings.Instance.PilotSkillLevelCap;
            float duration = Mathf.Lerp(bounds.x, bounds.y, skill);
            if (duration > 0.0f)
            {
                return duration;
            }
        }
        return Mathf.Max(0.1f, defaultBulletTimeDuration);
    }

    /// <summary>
    /// Seconds for an empty charge to fill on its own (plane values' bulletTimeChargeDuration).
    /// </summary>
    private float GetBulletTimeChargeDuration()
    {
        if (planeManager != null && planeManager.GetRawValues() != null)
        {
            return planeManager.GetRawValues().bulletTimeChargeDuration;
        }
        return defaultBulletTimeChargeDuration;
    }
}
