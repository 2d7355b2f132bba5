/*
 * Serializable pairing of an animator state name with a roll speed.
 */
using System;

[Serializable]
public struct DeathAnimationData
{
    public string animStateName;
    public float rollSpeed;
}
