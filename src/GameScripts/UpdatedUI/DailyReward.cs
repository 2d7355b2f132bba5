/*
 * Serializable inspector data for one daily reward: its type, amount, extra text and small icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class DailyReward
{
    public DailyRewardType rewardType;
    public int value;
    [HideInInspector]
    public Animator rewardIconAnimator;
    public string TextToAdd;
    public Sprite RewardIcon_Small;
}
