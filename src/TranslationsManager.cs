using I2.Loc;

/// <summary>
/// The game's texts in the current language, by their full id "GROUP/TERM".
/// </summary>
public class TranslationsManager
{
    private static TranslationsManager instance;
    public static TranslationsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TranslationsManager();
            }
            return instance;
        }
    }

    public string GetTranslationWithFullId(string fullId)
    {
        return LocalizationManager.Sources[0].GetTermTranslation(fullId);
    }
}
