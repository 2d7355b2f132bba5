/// <summary>
/// Player input kinds; NONE is zero, so it is the default value.
/// </summary>
public enum PlayerInputType
{
    NONE,
    TOUCH,
    TILT,
    CONTROLLER
}
