using UnityEngine;

// This is what we use to pass hit effect information around for hit effects
public class HitEffectTicket {
	public float delay;
	public Vector3 location;
	public Vector3 normal;
}
