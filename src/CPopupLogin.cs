/*
 * Popup content asking the user to connect to Facebook. Both answers call CApplication.LoginAsked.
 * Connecting starts a login that shows a wait popup, and LoginComplete handles the result.
 */
using UnityEngine;

[AddComponentMenu("Menu/Login/Content")]
public class CPopupLogin : AMenu
{
    #region Public
    public override void OnButtonBack()
    {
        PopupClose();
    }

    public void OnButtonConnect()
    {
        CApplication.LoginAsked();
        CAnalytics.EventLog("Facebook_Connect");

        CFacebookManager faceBook = CFacebookManager.Get();
        if (faceBook != null)
        {
            if (faceBook.Login(CApplication.HighscoreGet(), LoginComplete))
            {
                PopupWaitOpen(false);
            }
        }
    }

    public void OnButtonNo()
    {
        CApplication.LoginAsked();
        PopupClose();
    }
    #endregion

    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();

        CAnalytics.EventLog("Menu_Login");

        // Hides the close button so that the user answers with one of the two buttons.
        PopupCloseActiveSet(false);
    }
    #endregion

    #region AMenu
    public override void Localize()
    {
        base.Localize();

        Localize("Title/Label", DTextKey.LOGIN_TITLE);

        Localize("Background/Label", DTextKey.LOGIN_DESC);

        Localize("Yes/Label", DTextKey.FACEBOOK_CONNECT);

        Localize("No/Label", DTextKey.NO_THANKS);
    }
    #endregion

    #region Private
    void LoginComplete(bool a_succeed)
    {
        // Closes the wait popup and then this login popup, before any error popup opens.
        PopupClose(false);
        PopupClose();
        if (!a_succeed)
        {
            PopupErrorOpen(DTextKey.FACEBOOK_LOGIN_ERROR, DTextKey.FACEBOOK_LOGIN_ERROR_DESC);
        }
    }
    #endregion
}
