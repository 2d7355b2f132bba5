/// <summary>
/// Camera view modes; NONE is zero, so it is the default value.
/// </summary>
public enum PlayerCameraMode
{
    NONE,
    FIRST_PERSON,
    THIRD_PERSON
}
