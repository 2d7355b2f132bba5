/// <summary>
/// Callback for objects that are told when the language is updated.
/// </summary>
public interface ILanguageEventHandler
{
    void OnLanguageUpdated( LanguageType _newLanguage );
}
