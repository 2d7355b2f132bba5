/*
 * Each frame checks whether the player plane lies outside this sphere's scaled radius and passes
 * the result to both the area visuals and the player's bounds controller.
 */
using UnityEngine;

public class PlayAreaController : MonoBehaviour 
{
    public PlayAreaVisualController visualController;
    public Transform aiArea;

    private float radiusSqr;
    private Transform playerTransform;
    private PlayerOutOfBoundsController playerBoundsController;

	// Use this for initialization
	void Start () 
    {
        // Only the x scale counts; for example radius 50 at scale 2 gives 100, stored as 10000.
        radiusSqr = GetComponent<SphereCollider>().radius * transform.localScale.x;
        radiusSqr *= radiusSqr;
	}
	
    void Update()
    {
        // The player is looked up on the first Update rather than in Start, then cached.
        if (playerTransform == null)
        {
            playerTransform = PlaneManager.Instance.GetPlayerPlane().transform;
            playerBoundsController = PlaneManager.Instance.GetPlayerPlane().GetComponent<PlayerOutOfBoundsController>();
        }

        // Squared distances skip a square root; a player exactly on the radius counts as out.
        bool isOutOfBounds = (playerTransform.position - transform.position).sqrMagnitude >= radiusSqr;

        visualController.SetOutOfBounds(isOutOfBounds);
        playerBoundsController.SetIsOutOfBounds(isOutOfBounds);
    }
}
