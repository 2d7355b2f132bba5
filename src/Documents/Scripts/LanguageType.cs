/// <summary>
/// Language choices; COUNT comes last, so its value equals the number of languages listed above it.
/// </summary>
public enum LanguageType
{
    ENGLISH,
    FRENCH,
    COUNT
}
