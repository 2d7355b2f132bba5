/// <summary>
/// Ten ordered difficulty levels; COUNT comes after them and equals ten.
/// </summary>
public enum AIDifficulty
{
    LEVEL_1,
    LEVEL_2,
    LEVEL_3,
    LEVEL_4,
    LEVEL_5,
    LEVEL_6,
    LEVEL_7,
    LEVEL_8,
    LEVEL_9,
    LEVEL_10,
    COUNT
}
