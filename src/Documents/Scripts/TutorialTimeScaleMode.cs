/// <summary>
/// How a tutorial affects time: slow motion, instant, or no effect.
/// </summary>
public enum TutorialTimeScaleMode
{
    SLOW_MO,
    INSTANT,
    NO_EFFECT
}
