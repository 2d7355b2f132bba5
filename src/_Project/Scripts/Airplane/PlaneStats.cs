/*
 * Plain data holder for one plane's name, its unlock level and four stat ratings, each limited to
 * 0–5 in the Inspector.
 */
using UnityEngine;

public class PlaneStats
{
    public string name = "New Plane";

    [Range(0.0f, 5.0f)]
    public float durability;

    [Range(0.0f, 5.0f)]
    public float performance;

    [Range(0.0f, 5.0f)]
    public float turnSpeed;

    [Range(0.0f, 5.0f)]
    public float damage;

    public int levelToUnlock;
}
