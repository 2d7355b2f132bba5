/*
 * Holds tuning and runtime firing state for one plane weapon, serializable so it appears in
 * Unity's inspector. Hidden fields such as ammo count, reload timer and time since the last shot
 * are meant to be set and updated from code.
 */
using UnityEngine;

public enum PlaneRotationClass
{
    ROLL,
    YAW,
    PITCH
}

[System.Serializable]
public class PlaneWeaponInfo
{
    [HideInInspector] public Transform shootingAnchor;

    [HideInInspector] public float accuracy;
    [HideInInspector] public float maxSpread;
    [HideInInspector] public float maxBulletDamage;
    public float criticalDamageMultiplier;
    public float maxBulletTravelDistance;
    public float idealBulletTravelDistance = 25.0f;
    [HideInInspector] public float reloadDuration;
    public int clipSize;
    [HideInInspector] public float timeBetweenBullets;

    public AnimationCurve bulletDamageFalloffCurve;
    public int tracerInterval;
    [HideInInspector] public int curAmmoCount;
    [HideInInspector] public float elapsedReloadTime;
    [HideInInspector] public float timeSinceLastShot;
    [HideInInspector] public bool isReloading;
    [HideInInspector] public float criticalShotChance;
}
