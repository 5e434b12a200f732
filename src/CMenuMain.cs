/*
 * Drives the root main menu: play, settings, like and help open either the game or popups through
 * AMenu helpers, and the Facebook corner is refreshed every LateUpdate from CFacebookManager.
 * Start must run before LateUpdate, because it finds by hierarchy path the four child widgets that
 * LateUpdate uses. A connect press starts a login that shows a wait popup, and LoginComplete
 * closes that popup and opens an error popup on failure.
 */
using UnityEngine;

[AddComponentMenu("Menu/Main/Root")]
public class CMenuMain : AMenu
{
    #region Attributes
    CMenuButton m_facebookConnect;

    UIWidget m_facebookInfo;

    UILabel m_facebookInfoName;

    UITexture m_facebookInfoPhotoYes;
    #endregion

    #region Public
    /// <summary>
    /// Back on the root menu quits the application instead of navigating.
    /// </summary>
    public override void OnButtonBack()
    {
        CApplication.Quit();
    }

    public void OnButtonPlay()
    {
        AMenu.SoundPlayOk();

        // When TutorialCheck returns true the game is loaded straight away; otherwise the PLAY
        // menu replaces this one.
        if (CApplication.TutorialCheck())
        {
            CApplication application = CApplication.Get();

            if (application != null)
            {
                application.GameLoad();
            }
        }
        else
        {
            AMenu.MenuOpen(CMenuManager.EMenu.PLAY);
        }
    }

    public void OnButtonConnect()
    {
        CAnalytics.EventLog("Facebook_Connect");

        CFacebookManager faceBook = CFacebookManager.Get();
        if (faceBook != null)
        {
            // The wait popup opens only when Login returns true; LoginComplete closes it.
            if (faceBook.Login(CApplication.HighscoreGet(), LoginComplete))
            {
                PopupWaitOpen(false);
            }
        }
    }

    public void OnButtonSettings()
    {
        PopupOpen(CMenuManager.EPopupContent.SETTINGS);
    }

    public void OnButtonLike()
    {
        PopupOpen(CMenuManager.EPopupContent.LIKE);
    }

    public void OnButtonHelp()
    {
        PopupHelpOpen(CPopupHelp.EMode.HELP);
    }
    #endregion

    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();

        CAnalytics.EventLog("Menu_Main");

        m_facebookConnect = ChildFind<CMenuButton>("Top/Buttons/Facebook/Connect");
        m_facebookInfo = ChildFind<UIWidget>("Top/Buttons/Facebook/Info");
        m_facebookInfoName = ChildFind<UILabel>("Top/Buttons/Facebook/Info/Name");
        m_facebookInfoPhotoYes = ChildFind<UITexture>("Top/Buttons/Facebook/Info/Photo/Yes");
    }

    public override void LateUpdate()
    {
        base.LateUpdate();

        CFacebookManager facebookManager = CFacebookManager.Get();
        if (facebookManager != null)
        {
            // Polled every frame, so the connect button shows when logged out and the name and
            // photo show when logged in, without any event.
            bool loggedIs = facebookManager.LoggedIs();

            NGUITools.SetActive(m_facebookConnect.gameObject, !loggedIs);
            NGUITools.SetActive(m_facebookInfo.gameObject, loggedIs);
            TextChange(m_facebookInfoName, facebookManager.UserNameFirstGet());
            Texture2D userPicture = facebookManager.UserPictureGet();
            // The texture is set only when a picture exists and differs from the current one, so
            // each new picture is assigned once rather than every frame.
            if (userPicture != null && userPicture != m_facebookInfoPhotoYes.mainTexture)
            {
                NGUITools.SetActive(m_facebookInfoPhotoYes.gameObject, true);
                m_facebookInfoPhotoYes.mainTexture = userPicture;
            }
        }
    }
    #endregion

    #region AMenu
    public override void Localize()
    {
        base.Localize();

        Localize("Top/Buttons/Play/Label", DTextKey.PLAY);

        Localize("Top/Buttons/Facebook/Connect/Label", DTextKey.FACEBOOK_CONNECT);

        Localize("Top/Buttons/Facebook/Info/Name", DTextKey.ME);

        Localize("Scroll/View/Settings/Title", DTextKey.SETTINGS_UC);

        Localize("Scroll/View/Settings/Subtitle", DTextKey.SETTINGS_SUBTITLE);

        Localize("Scroll/View/Like/Title", DTextKey.LIKE_IT_UC);

        Localize("Scroll/View/Like/Subtitle", DTextKey.LIKE_IT_SUBTITLE);

        Localize("Scroll/View/Help/Title", DTextKey.HELP_UC);

        Localize("Scroll/View/Help/Subtitle", DTextKey.HELP_SUBTITLE);
    }
    #endregion

    #region Private
    void LoginComplete(bool a_succeed)
    {
        // Closes the wait popup opened in OnButtonConnect first.
        PopupClose(false);

        // A destroyed Unity object compares equal to null, so no error popup opens once this
        // menu's children are gone.
        if (m_facebookConnect == null)
        {
            return;
        }

        if (!a_succeed)
        {
            PopupErrorOpen(DTextKey.FACEBOOK_LOGIN_ERROR, DTextKey.FACEBOOK_LOGIN_ERROR_DESC);
        }
    }
    #endregion
}
