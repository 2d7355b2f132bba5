/// <summary>
/// States a player input button can be in, from idle through press and hold to release.
/// </summary>
public enum PlayerInputButtonState
{
    IDLE,
    DOWN,
    HELD,
    UP
}
