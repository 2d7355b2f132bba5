/*
 * Hides clouds between this object and a target point by deactivating their LOD groups.
 */
using UnityEngine;

public class CloudFaderRaycast : MonoBehaviour
{	
	public LayerMask cloudLayer;
	public float cloudFadeDistance = 100.0f;

	// ------------------------------------------------------------

	private void Start ()
	{
	}

	public void RaycastHitCloudsAndDisipate(GameObject TargetPoint)
	{
		RaycastHit[] hits;

		hits = Physics.RaycastAll(transform.position, TargetPoint.transform.position - transform.position, cloudFadeDistance, cloudLayer);

		foreach(RaycastHit hit in hits)
		{
			// Each hit collider is expected two levels below the cloud root, and the first
			// LODGroup under that root is switched off.
			LODGroup cloudGroup = hit.transform.parent.parent.GetComponentInChildren<LODGroup>();
			if(cloudGroup != null)
			{
				cloudGroup.gameObject.SetActive(false);
			}
		}

		// Raycasts miss colliders that contain the ray's origin, so a tiny overlap sphere catches
		// a cloud this object is inside.
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, 0.01f, cloudLayer);

		foreach(Collider hitCollider in hitColliders)
		{
			LODGroup cloudGroup = hitCollider.transform.parent.parent.GetComponentInChildren<LODGroup>();
			if(cloudGroup != null)
			{
				cloudGroup.gameObject.SetActive(false);
			}
		}
	}
}
