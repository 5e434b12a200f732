/*
 * Error popup content whose title and description come from the keys stored by
 * CMenuManager.PopupErrorOpen; OK and back both close it.
 */
using UnityEngine;

[AddComponentMenu("Menu/Error/Content")]
public class CPopupError : AMenu
{
    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();

        CAnalytics.EventLog("Menu_Error");
    }
    #endregion

    #region Public
    public override void OnButtonBack()
    {
        PopupClose();
    }

    public void OnButtonOk()
    {
        PopupClose();
    }
    #endregion

    #region AMenu
    public override void Localize()
    {
        base.Localize();

        CMenuManager menu = CMenuManager.Get();
        // Without a menu manager the title, description and button label stay unlocalized.
        if (menu == null)
        {
            return;
        }

        Localize("Title", menu.ErrorKeyTitleGet());

        Localize("Description", menu.ErrorKeyDescriptionGet());

        Localize("Button/Label", DTextKey.OK_UC);
    }
    #endregion
}
