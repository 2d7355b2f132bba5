public enum SwipeType
{
    NONE,
    LEFT,
    UP,
    RIGHT,
    DOWN
}
