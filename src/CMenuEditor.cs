/*
 * Edit-mode singleton that detects the camera on Awake and redirects the reference UI atlases and
 * fonts to their HD versions. Load points each of two reference atlases and three reference fonts
 * at the copy in the given resolution folder through its replacement field.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CMenuEditor : TManagerSingleton<CMenuEditor>
{
    public CMenuEditor()
    {               
    }

    protected override void Awake()
    {
        base.Awake();

        CCamera.Detect();

        Load(DResolution.NameGet(DResolution.EType.HD));
    }

    private const string ATLAS_CORE = "Core";
    private const string ATLAS_ALPHA = "Alpha";

    private const string FONT_CARLITO_BOLD = "CarlitoBold";
    private const string FONT_CARLITO_REGULAR = "CarlitoRegular";
    private const string FONT_FROM_WHERE_YOU_ARE = "FromWhereYouAre";

    public static void Load(string a_resolutionName)
    {
        AtlasLoad(ATLAS_CORE, a_resolutionName);
        AtlasLoad(ATLAS_ALPHA, a_resolutionName);

        FontLoad(FONT_CARLITO_BOLD, a_resolutionName);
        FontLoad(FONT_CARLITO_REGULAR, a_resolutionName);
        FontLoad(FONT_FROM_WHERE_YOU_ARE, a_resolutionName);
    }

    private static void AtlasLoad(string a_name, string a_resolutionName)
    {
        string name = "UI" + a_name;

        // For "Core" and resolution folder R this loads "Atlases/Reference/Menu/UICore" and
        // "Atlases/R/Menu/Core/UICore". The reference must exist, because replacement is set
        // without a null check.
        UIAtlas reference = Resources.Load("Atlases/Reference/Menu/" + name, typeof(UIAtlas)) as UIAtlas;
        UIAtlas atlas = Resources.Load("Atlases/" + a_resolutionName + "/Menu/" + a_name + "/" + name, typeof(UIAtlas)) as UIAtlas;
        reference.replacement = atlas;
    }

    private static void FontLoad(string a_name, string a_resolutionName)
    {
        string name = "UI" + a_name;

        UIFont reference = Resources.Load("Fonts/Reference/Menu/" + name, typeof(UIFont)) as UIFont;
        UIFont font = Resources.Load("Fonts/" + a_resolutionName + "/Menu/" + a_name + "/" + name, typeof(UIFont)) as UIFont;
        reference.replacement = font;
    }
}
