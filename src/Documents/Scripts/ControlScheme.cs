/// <summary>
/// The two selectable control schemes, old school and new school.
/// </summary>
public enum ControlScheme
{
    OLD_SCHOOL,
    NEW_SCHOOL
}
