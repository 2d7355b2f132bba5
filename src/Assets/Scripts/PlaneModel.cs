/*
 * Holds inspector-set references for one plane model: its animator and engine sound, objects
 * toggled in the hangar, mount points for trails, bullets, props, pilot and effects, and its
 * collision, avoidance, shooting and play-area controllers. Start and Update are empty.
 */
using UnityEngine;

public class PlaneModel : MonoBehaviour
{
	public Animator planeAnimator;
	public AudioClip engineClip;

	[HideInInspector]
	public Renderer defaultRenderer;

	public string displayName;
	public GameObject[] disableInHangar;
	public GameObject[] enableInHangar;
	public Transform[] wingTrailTargets;
	public Transform[] bulletSpawnTargets;
	public Transform[] propObjectTarget;
	public Transform pilotObjectTarget;
	public Transform engineEffectTarget;
	public Transform muzzleFlashTarget;
	public PlaneCollisionController[] collisionControllers;
	public PlaneAvoidanceVolumeController avoidanceController;
	public PlaneShootingCollisionController[] shootingControllers;
	public PlanePlayAreaTriggerController playAreaController;
	public GameObject stickyAimCollider;

	private void Start ()
	{

	}

	private void Update ()
	{

	}
}
