using System;
using UnityEngine;

public enum DailyRewardType
{
    EXP,
    LOOTBOX
}

[Serializable]
public struct DeathAnimationData
{
    public string animStateName;
    public float rollSpeed;
}
