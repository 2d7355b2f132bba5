/*
 * Marks an escort checkpoint whose visual sphere sets a squared world radius on Start, and shows a
 * pooled on-screen waypoint arrow while its visual is active. Any held arrow is returned before a
 * new one is taken, so at most one is held at a time.
 */
using UnityEngine;


public class EscortTargetController : MonoBehaviour
{
	public GameObject VisualObject;

	// ------------------------------------------------------------------------

	[HideInInspector]
	public float radiusSqr;

	// ------------------------------------------------------------------------

	private ObjectPool objectPool = null;
	private GameObject currentTargetArrow = null;
	public CheckpointWave[] arrayOfWavesToSpawn;

	// ------------------------------------------------------------------------

	[System.Serializable]
	public class CheckpointWave{
		public GameObject[] waveOfPlanesToSpawn;
	}

	// ------------------------------------------------------------------------

	private void Start ()
	{
		// Collider radius scaled by both this object's and the visual's x scale; e.g. radius 0.5,
		// scales 10 and 2 give 10, squared to 100 for comparison with squared distances.
		radiusSqr = VisualObject.GetComponent<SphereCollider>().radius * this.transform.localScale.x * VisualObject.transform.localScale.x;
		radiusSqr *= radiusSqr;
	}


	public void SetVisualActive (bool _IsActive)
	{
		VisualObject.SetActive(_IsActive);
		if (this.objectPool == null) {
			// The pool is found by name on the first toggle only and cached afterwards.
			this.objectPool = GameObject.Find ("TrackPlanePool").GetComponent<ObjectPool>();
		}
		if (this.currentTargetArrow != null) {
			this.currentTargetArrow.GetComponent<PooledObject>().ReturnToPool();
			this.currentTargetArrow = null;
		}
		if (_IsActive) {
			this.currentTargetArrow = this.objectPool.GetRandomObject();
			this.currentTargetArrow.GetComponent<TrackPlaneOnScreenIcon>().SetArrow(gameObject, TrackPlaneOnScreenIcon.SpriteType.wayPoint);
		}
	}
}
