/*
 * Data for an effect at a position, with a countdown of the time left.
 */
using UnityEngine;

public class VehicleDelayedEffect 
{
    public Vector3 location;
    public float countdown; //time left
}
