// Stand-in for the phone's java/util/Locale, reached through AndroidJavaClass: the default locale is the process's
// culture (which .NET takes from LANG; C, POSIX or unset give English), and display names are given in English.
using System.Globalization;

public sealed class JavaLocale
{
    public static readonly JavaLocale US = new JavaLocale("en", "US");

    private readonly string m_language;
    private readonly string m_country;

    private JavaLocale(string a_language, string a_country)
    {
        m_language = a_language;
        m_country = a_country;
    }

    public static JavaLocale getDefault()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        if (culture.Name.Length == 0)
        {
            return new JavaLocale("en", string.Empty);
        }
        string[] parts = culture.Name.Split('-');
        return new JavaLocale(culture.TwoLetterISOLanguageName, parts.Length > 1 ? parts[parts.Length - 1] : string.Empty);
    }

    // Only English names are known here, whatever locale they are asked in (the game asks in US).
    public string getDisplayLanguage(JavaLocale inLocale)
    {
        try
        {
            return CultureInfo.GetCultureInfo(m_language).EnglishName;
        }
        catch (CultureNotFoundException)
        {
            return m_language;
        }
    }

    public override string ToString()
    {
        return m_country.Length == 0 ? m_language : m_language + "_" + m_country;
    }
}
