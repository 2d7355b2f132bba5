/// <summary>
/// Progress states of a mission, ranging from locked through unlocked to finished.
/// </summary>
public enum MissionState
{
    LOCKED,
    UNLOCKED,
    COMPATIBILITY_BUFFER,
    FINISHED
}
