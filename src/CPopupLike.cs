/*
 * Like popup content whose buttons log an analytics event and then open a store page, a Facebook
 * share, an email draft or follow links through CApplication and CFacebookManager. Start sets the
 * popup close color to red and enables the Facebook share button only for a logged-in user.
 */
using UnityEngine;

[AddComponentMenu("Menu/Like/Content")]
public class CPopupLike : AMenu
{
    #region Attributes
    CMenuButton m_shareFacebook;
    #endregion

    #region Public
    public override void OnButtonBack()
    {
        PopupClose();
    }

    public void OnButtonRate()
    {
        CAnalytics.EventLog("Like_Rate");
        CApplication.UrlOpen("market://details?id=com.example.chaingame");
    }

    public void OnButtonShareFacebook()
    {
        CAnalytics.EventLog("Like_Facebook_Share");

        CFacebookManager facebookManager = CFacebookManager.Get();
        if (facebookManager != null)
        {
            // The share sends localized message, title and description texts together with fixed
            // link and image arguments.
            facebookManager.MessageShare(DText.Get(DTextKey.KINDLY_COLORS), "http://www.chaingame.example", DText.Get(DTextKey.GAME_TEASER_TITLE), DText.Get(DTextKey.GAME_TEASER_DESC), "http://www.chaingame.example/facebook/share.png", "Recommendation");
        }
    }

    public void OnButtonShareMail()
    {
        CAnalytics.EventLog("Like_Mail_Share");
        CApplication.EmailOpen(DText.Get(DTextKey.GAME_TEASER_TITLE), DText.Get(DTextKey.GAME_TEASER_DESC)+" http://www.chaingame.example");
    }

    public void OnButtonFollowWeb()
    {
        CAnalytics.EventLog("Like_Web_Follow");
        CApplication.UrlOpen("http://www.studio.example");
    }

    public void OnButtonFollowFacebook()
    {
        string id = "fb://profile/000000000000000";
        CAnalytics.EventLog("Like_Facebook_Follow");
        // The app link is used only when the device can open it; otherwise the web page opens.
        if (CApplication.UrlOpenableIs(id))
        {
            CApplication.UrlOpen(id);
        }
        else
        {
            CApplication.UrlOpen("https://www.facebook.com/examplechaingame");
        }
        
    }
    #endregion

    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();

        CAnalytics.EventLog("Menu_Like");

        m_shareFacebook = ChildFind<CMenuButton>("Share/Background/Facebook");

        PopupCloseColorSet(DColor.RED);

        CFacebookManager facebookManager = CFacebookManager.Get();
        // Share is disabled when there is no Facebook manager as well as when the user is logged
        // out; this is checked once in Start, so a login made later takes effect only when the
        // popup reopens.
        if (facebookManager != null && facebookManager.LoggedIs())
        {
            m_shareFacebook.Enable(true);
        }
        else
        {
            m_shareFacebook.Enable(false);
        }
    }
    #endregion

    #region AMenu
    public override void Localize()
    {
        base.Localize();

        Localize("Title/Label", DTextKey.LIKE);

        Localize("Rate/Label", DTextKey.RATE_THIS_GAME);

        Localize("Share/Label", DTextKey.SHARE);

        Localize("Follow/Label", DTextKey.FOLLOW_US);
    }
    #endregion
}
