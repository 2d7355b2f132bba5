using System;
using UnityEngine;

public enum DailyRewardType
{
    EXPERIENCE,
    LOOTBOX
}

[Serializable]
public struct DeathAnimationData
{
    public string animStateName;
    public float rollSpeed;
}
