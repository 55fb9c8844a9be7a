using System.Globalization;

/// <summary>
/// The player's locale in full (language and region), which Application.systemLanguage does not
/// give: e.g. "en_US", "de_DE".
/// </summary>
public static class PreciseLocale
{
    private const string k_DefaultLanguageID = "en_US";

    /// <summary>
    /// The current culture as language_REGION; a culture without a region gets its usual one
    /// (e.g. "de" gives "de_DE"), and the invariant culture gives en_US.
    /// </summary>
    public static string GetLanguageID()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        if (culture == null || string.IsNullOrEmpty(culture.Name))
            return k_DefaultLanguageID;

        if (culture.IsNeutralCulture)
        {
            try
            {
                culture = CultureInfo.CreateSpecificCulture(culture.Name);
            }
            catch (CultureNotFoundException)
            {
                return k_DefaultLanguageID;
            }
        }

        string name = culture.Name.Replace('-', '_');
        return name.Length > 0 ? name : k_DefaultLanguageID;
    }
}
