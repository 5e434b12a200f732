using System.Collections.Generic;

/// <summary>
/// Returns localized text by key from a static dictionary that the caller installs. It returns an
/// empty string before installation or when the key is missing.
/// </summary>
public class DText
{
    private static Dictionary<string, string> s_dictionary = null;

    public static string Get(string a_key)
    {
        if (null != s_dictionary && s_dictionary.ContainsKey(a_key))
        {
            return s_dictionary[a_key];
        }
        return string.Empty;
    }

    public static void DictionarySet(Dictionary<string, string> a_dictionary)
    {
        // Keeps the caller's reference, so later edits to that dictionary show up in Get.
        s_dictionary = a_dictionary;
    }
}
