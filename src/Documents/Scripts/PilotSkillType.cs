/// <summary>
/// Six pilot skill kinds; COUNT comes after them and equals six.
/// </summary>
public enum PilotSkillType
{
    WEAPON_ACCURACY,
    HEALTH_REGEN,
    WEAPON_SPEED,
    CLIP_SIZE,
    BULLET_TIME,
    LUCK,
    COUNT
}
