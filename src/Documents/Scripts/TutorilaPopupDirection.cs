/// <summary>
/// Directions a tutorial popup can open in, plus automatic choice and none.
/// </summary>
public enum TutorilaPopupDirection
{
    AUTO,
    UP,
    DOWN,
    LEFT,
    RIGHT,
    NONE
}
