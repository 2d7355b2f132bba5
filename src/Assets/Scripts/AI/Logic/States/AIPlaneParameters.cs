using UnityEngine;

/// <summary>
/// Tuning values of one AI plane, filled by PlaneManager.SetupParameters from the plane values and the AI's difficulty.
/// </summary>
[System.Serializable]
public class AIPlaneParameters
{
	// WEAPONS
	public float weaponDamage;
	public float weaponAccuracy;
	public float weaponSpread;
	public float weaponSpeed;
	public int clipSize;
	public float reloadDuration;

	// HEALTH
	public float baseHealth;
	public float currentHealth;
	public float healthPercentForLeadChance;

	// SHOOTING
	public float shootingFOV;
	public float shootingDistance;
	public float maxShootingSlowDown;
	public float leadIntensity;

	// SIGHT
	/** Stored squared */
	public float sightDistance;
	public float sightFOV;
	public float sightTimeToForgetTarget;

	// BEHAVIOUR
	public float aggressiveness;
	public float maneuverCooldown;
	public float minimumLeadTime;
	/** Lower/upper scale of the lead paths */
	public Vector2 pathScaleBounds;
	public AIPlaneType planeType;
}
