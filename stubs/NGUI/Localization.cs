// Stand-in for the NGUI interface library: Localization, the chosen language among the language text assets.
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization mInstance;

    public TextAsset[] languages;

    string mLanguage;

    // The live localization object of the scene, or null when there is none.
    public static Localization instance
    {
        get { return mInstance; }
    }

    // The name of the chosen language asset (the first one until another is chosen); setting a name
    // that no language asset has leaves the choice as it was.
    public string currentLanguage
    {
        get
        {
            if (string.IsNullOrEmpty(mLanguage) && languages != null)
            {
                foreach (TextAsset ta in languages)
                {
                    if (ta != null)
                    {
                        return ta.name;
                    }
                }
            }
            return mLanguage;
        }
        set
        {
            if (languages == null)
            {
                return;
            }
            foreach (TextAsset ta in languages)
            {
                if (ta != null && ta.name == value)
                {
                    mLanguage = ta.name;
                    return;
                }
            }
        }
    }

    void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }
}
