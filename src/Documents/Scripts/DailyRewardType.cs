/// <summary>
/// Names the two kinds a daily reward can be: experience or a loot box.
/// </summary>
public enum DailyRewardType
{
    EXPERIENCE,
    LOOTBOX
}
