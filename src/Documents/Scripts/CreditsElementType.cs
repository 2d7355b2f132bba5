/// <summary>
/// Kinds of credits entry: a credit, a block of text, or blank space.
/// </summary>
public enum CreditsElementType
{
    CREDIT,
    TEXT_BLOCK,
    SPACE
}
