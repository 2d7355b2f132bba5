/// <summary>
/// Mission kinds: air combat, escorting allies, or a balloon fight.
/// </summary>
public enum MissionType
{
    AIR_COMBAT,
    ESCORT_ALLIES,
    BALLOON_FIGHT
}
