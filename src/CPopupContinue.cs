/*
 * Popup content that offers to continue the game or to return to the menu; back acts as quit.
 */
using UnityEngine;

[AddComponentMenu("Menu/Game/Continue")]
public class CPopupContinue : AMenu
{
    #region Public
    public override void OnButtonBack()
    {
        OnButtonQuit();
    }

    public void OnButtonContinue()
    {
        // The popup closes before Continue is called on the game manager.
        PopupClose();

        CGameManager gameManager = CGameManager.Get();
        if (gameManager != null)
        {
            gameManager.Continue();
        }
    }

    public void OnButtonQuit()
    {
        SoundPlayOk();

        // Without a game manager, quitting only plays the sound.
        CGameManager gameManager = CGameManager.Get();
        if (gameManager != null)
        {
            gameManager.MenuLoad();
        }
    }
    #endregion

    #region AMenu
    public override void Localize()
    {
        base.Localize();

        Localize("Title", DTextKey.THATS_ALL);

        Localize("Background/Continue/Label", DTextKey.CONTINUE_UC);

        Localize("Background/Brush/Moves", DTextKey.MOVES);

        Localize("Quit/Label", DTextKey.QUIT_UC);

        Localize("Quit/Message", DTextKey.QUIT_MESSAGE);
    }
    #endregion
}
