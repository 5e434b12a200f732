/*
 * In-game quit confirmation: no and back close the popup, and yes logs the level and returns to
 * the menu through CGameManager.
 */
using UnityEngine;

[AddComponentMenu("Menu/Game/Quit")]
public class CPopupQuit : AMenu
{
    #region Public
    public override void OnButtonBack()
    {
        PopupClose();
    }

    public void OnButtonNo()
    {
        PopupClose();
    }

    public void OnButtonYes()
    {
        SoundPlayOk();

        CGameManager gameManager = CGameManager.Get();
        if (gameManager != null)
        {
            AMode mode = gameManager.ModeGet();
            // The level is logged 1-based, so a LevelGet of 0 is sent as 1.
            CAnalytics.EventLog("Ingame_Quit", "Level", "" + (mode.LevelGet() + 1));

            gameManager.MenuLoad();
        }
    }
    #endregion

    #region AMenu
    public override void Localize()
    {
        base.Localize();

        Localize("Title", DTextKey.QUIT);

        Localize("Background/Confirmation", DTextKey.QUIT_CONFIRMATION);

        Localize("No/Label", DTextKey.NO_UC);
        
        Localize("Yes/Label", DTextKey.YES_UC);
    }
    #endregion
}
