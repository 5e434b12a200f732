using UnityEngine;

[AddComponentMenu("Menu/Credits/Content")]
public class CPopupCredits : AMenu
{
    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();

        CAnalytics.EventLog("Menu_Credits");
        SpriteLoad("Logo/Sprite", "CreditsLogo");
        PopupCloseColorSet(DColor.VIOLET);
    }
    #endregion

    #region Public
    public override void OnButtonBack()
    {
        PopupClose();
    }
    #endregion

    #region AMenu
    public override void Localize()
    {
        base.Localize();

        Localize("Title/Label", DTextKey.CREDITS);

        Localize("Code/Title", DTextKey.CODE_TITLE);

        Localize("Visuals/Title", DTextKey.VISUALS_TITLE);

        Localize("Sounds/Title", DTextKey.SOUNDS_TITLE);

        TextChange("Copyright", DText.Get(DTextKey.COMPANY) + " " + DText.Get(DTextKey.COPYRIGHT));

        // The version number is fixed in code, not localized, and follows the translated label.
        TextChange("Version", DText.Get(DTextKey.VERSION) + " 1.0.6");
    }
    #endregion
}
