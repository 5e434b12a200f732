/*
 * End-of-game popup content whose one action, also reached by back, plays the OK sound and asks
 * CGameManager to load the menu.
 */
using UnityEngine;

[AddComponentMenu("Menu/Game/end")]
public class CPopupEnd : AMenu
{
    #region Public
    public override void OnButtonBack()
    {
        OnButtonQuit();
    }

    public void OnButtonQuit()
    {
        SoundPlayOk();

        CGameManager gameManager = CGameManager.Get();
        // Without a game manager the button only plays its sound.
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

        Localize("Background/Description", DTextKey.MOVES_NO_MORE);

        Localize("Quit/Label", DTextKey.QUIT_UC);

        Localize("Quit/Message", DTextKey.QUIT_MESSAGE);
    }
    #endregion
}
