/*
 * An editor-only bomb triggered by the B key. It gathers enemy, non-player planes within bombRange
 * and pulls them toward this object each frame. It kills them all once every one is within
 * bombKillDistanceTheshold.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrabBombController : MonoBehaviour
{
	public float bombRange = 500.0f;
	public float bombSpeedDamp = 1000.0f;
	public float bombKillDistanceTheshold = 20.0f;
	List<GameObject> planesToGrab = new List<GameObject>();

	// Use this for initialization
	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyDown("b") && Application.isEditor)
			TriggerBomb();

		bool killPlane = true;

		// Each frame closes 2.5 × deltaTime of the gap, about 4% at 60 fps. A single plane still
		// outside the threshold spares the whole group, and distance is measured before this
		// frame's pull.
		for(int i = 0; i < planesToGrab.Count; i++)
		{
			float distToCenter = Vector3.Distance(gameObject.transform.position, planesToGrab[i].gameObject.transform.position);

			planesToGrab[i].gameObject.transform.position = Vector3.Lerp(planesToGrab[i].gameObject.transform.position, 
	            gameObject.transform.position, 2.5f*Time.deltaTime);

			if(distToCenter > bombKillDistanceTheshold)
				killPlane = false;
		}

		// An empty list also reaches this branch and simply clears.
		if(killPlane)
		{
			for(int i = 0; i < planesToGrab.Count; i++)
			{
				planesToGrab[i].GetComponent<HealthController>().KillPlaneAtYPosition();
			}

			planesToGrab.Clear();
		}
	}

	void TriggerBomb()
	{
		planesToGrab.Clear();
		Collider[] hitColliders = Physics.OverlapSphere(gameObject.transform.position, bombRange);

		for(int i = 0; i < hitColliders.Length; i++)
		{
			if(hitColliders[i].GetComponent<PlaneCollisionController>() != null)
			{
				PlaneCollisionController plane = hitColliders[i].GetComponent<PlaneCollisionController>();
				// A plane can have several colliders, so planes are kept once each by
				// basePlaneObject.
				if(plane.planeType == AIPlaneType.ENEMY && !plane.isPlayer && !planesToGrab.Contains(plane.basePlaneObject))
				{
					planesToGrab.Add(plane.basePlaneObject);
				}
			}
		}
	}
}
