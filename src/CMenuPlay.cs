/*
 * Runs the play menu: the player's best score and level, buttons for play, help, like, ad removal
 * and sharing, and a friends leaderboard that appears after a Facebook login. Start gathers the
 * widgets and picks an initial state. A player already logged in with more than one leaderboard
 * user starts at FRIENDS_REBUILD; anyone else starts at OFFLINE with a connect prompt and sharing
 * disabled. LateUpdate drives this state machine each frame and requests the leaderboard after
 * login. LeaderboardReceived moves the state on, and the next LateUpdate builds the friends list
 * once. Purchase and login results arrive through callbacks that close the wait popup opened by
 * the buttons.
 */
using UnityEngine;

/**
* @description Play menu with highscore and leaderboard
**/
#region CLASS

[AddComponentMenu("Menu/Play/Root")]

public class CMenuPlay : AMenu
{
	#region ENUM
	
	//---------------------------------------------------------------------
	// Enums
	//---------------------------------------------------------------------
	private enum EState
	{
		/// <summary>
		/// States run from OFFLINE to LOADING, then to FRIENDS_REBUILD or straight to DONE.
		/// FRIENDS_REBUILD lasts one frame before becoming DONE.
		/// </summary>
		OFFLINE = 0,
		LOADING,
        FRIENDS_REBUILD,
		DONE
	};
	
	#endregion
	
	
	#region ATTRIBUTS
	
	//---------------------------------------------------------------------
	// Attributs
	//---------------------------------------------------------------------
	public	const	int				LEADERBOARD_NAME_SIZE_FIRST	= 46;    
	/// <summary>
	/// Name font sizes shared with the leaderboard entries: the first-place size above, and this
	/// one for every other rank.
	/// </summary>
	public	const	int				LEADERBOARD_NAME_SIZE_OTHERS= 32;    
    private UIWidget                m_adsEnabled;
    private UIWidget                m_adsDisabled;
    private CMenuButton             m_gameCenter;
    private CMenuButton             m_like;
    private CMenuButton             m_facebookShare;
    private UILabel                 m_highscoreName;
    private UILabel                 m_highscoreValue;
    private UISprite                m_highscorePhotoNo;
    private UITexture               m_highscorePhotoYes;
    private UILabel                 m_levelValue;
    private UIWidget                m_levelTrail;
    private UIWidget                m_levelBlock;
    private UIWidget                m_leaderboardOffline;
    private UIWidget                m_leaderboardLoading;
    private UIWidget                m_leaderboardAlone;
    private CMenuPlayScroll         m_leaderboardFriends;
    private EState                  m_state;
	/// <summary>
	/// Starting at -1 lets the first LateUpdate treat any highscore, even 0, as higher and fill the
	/// labels.
	/// </summary>
	private int					    m_userHighscore	= -1;
	#endregion
	
	
	#region METHODS

	//---------------------------------------------------------------------
	// Methods Public
	//---------------------------------------------------------------------
    public CMenuPlay() : base()
    {
    }


    public override void OnButtonBack()
    {
        // Back behaves like Home and returns to the main menu.
        OnButtonHome();
    }


    public void OnButtonHome()
    {
        SoundPlayBack();
        MenuOpen(CMenuManager.EMenu.MAIN);
    }


    public void OnButtonNoAds()
    {
        CAnalytics.EventLog("Purchase_Ads");

        // The wait popup stays open until ProductPurchased closes it.
        PopupWaitOpen(false);
        CStoreManager.Get().ProductPurchase(CStoreManager.EProduct.ADS, new PurchaseDelegate(ProductPurchased));
    }


    public void OnButtonShare()
    {
        CAnalytics.EventLog("Facebook_Share");

        CFacebookManager t_facebookManager = CFacebookManager.Get();

        if (t_facebookManager != null)
        {
            SoundPlayOk();

            // The caption joins the local highscore, the points word, then the level word and
            // level in brackets.
            t_facebookManager.MessageShare
            (
                DText.Get(DTextKey.KINDLY_COLORS), 
                "http://www.game-share.example", 
                string.Concat(CApplication.HighscoreGet(), " ", DText.Get(DTextKey.POINTS_LC), " (", DText.Get(DTextKey.LEVEL_LC), " ", CApplication.HighscoreLevelGet(), ")"),
                DText.Get(DTextKey.FACEBOOK_HIGHSCORE_DESC),
                "http://www.game-share.example/facebook/share.png",
                "Highscore"
            );
        }

    }


    public void OnButtonGameCenter()
    {
    }


    public void OnButtonLike()
    {
        PopupOpen(CMenuManager.EPopupContent.LIKE);
    }


    public void OnButtonHelp()
    {
        PopupHelpOpen(CPopupHelp.EMode.HELP);
    }


    public void OnButtonPlay()
    {
        SoundPlayOk();

        CApplication t_application = CApplication.Get();

        if (t_application != null)
        {
            t_application.GameLoad();
        }
    }


    public void OnButtonConnect()
    {
        CAnalytics.EventLog("Facebook_Connect");

        CFacebookManager t_facebookManager = CFacebookManager.Get();

        // The wait popup opens only when Login returns true; LoginComplete closes it later.
        if ((t_facebookManager != null) && t_facebookManager.Login(CApplication.HighscoreGet(), new LoginDelegate(LoginComplete)))
        {
            PopupWaitOpen(false);
        }
    }


    public void OnButtonInvite()
    {
        CAnalytics.EventLog("Facebook_Invite");

        CFacebookManager t_facebookManager = CFacebookManager.Get();

        if (t_facebookManager != null)
        {
            SoundPlayOk();

            t_facebookManager.Invite(DText.Get(DTextKey.FACEBOOK_INVITE_TITLE), DText.Get(DTextKey.FACEBOOK_INVITE_TEASER));
        }
    }


	//---------------------------------------------------------------------
    public void ProductPurchased(CStoreManager.EResult a_result)
	{
        CAnalytics.EventLog("Purchase_Ads_Result", "Result", EventResultGet(a_result));
        
        PopupClose(false);

        // A cancelled purchase closes quietly; only ERROR shows a message.
        if (a_result == CStoreManager.EResult.ERROR)
        {
            PopupErrorOpen(DTextKey.PURCHASE_ERROR, DTextKey.PURCHASE_ERROR_DESC);        
        }
	}
	
	
    //---------------------------------------------------------------------
    // Methods Private
	//---------------------------------------------------------------------
    private string EventResultGet(CStoreManager.EResult a_result)
    {
        // Any result other than OK or CANCELED, including ERROR, is logged as "Error".
        switch (a_result)
        {
            case CStoreManager.EResult.OK:        return "Ok";
            case CStoreManager.EResult.CANCELED:  return "Canceled";
        }

        return "Error";
    }


	//---------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        
        // At most one info popup opens on entry, and the rating prompt takes precedence over the
        // login prompt.
        if (CApplication.RatingDisplayCheck())
        {
            PopupInfoOpen(CMenuManager.EPopupContent.RATE);
        }
        else if (CApplication.LoginDisplayCheck())
        {
            PopupInfoOpen(CMenuManager.EPopupContent.LOGIN);
        }
    }


	protected override void Start()
	{
		base.Start();
		
        CAnalytics.EventLog("Menu_Play");

        m_adsEnabled            = ChildFind<UIWidget>("Ads/Enabled");
        m_adsDisabled           = ChildFind<UIWidget>("Ads/Disabled");
        m_gameCenter            = ChildFind<CMenuButton>("Highscore/Buttons/Game Center");
        m_like                  = ChildFind<CMenuButton>("Highscore/Buttons/Like");
        m_facebookShare         = ChildFind<CMenuButton>("Highscore/Buttons/Share");
        m_highscoreName         = ChildFind<UILabel>("Highscore/Level/User/Name");
        m_highscoreValue        = ChildFind<UILabel>("Highscore/Level/Score");
        m_highscorePhotoNo      = ChildFind<UISprite>("Highscore/Level/User/Photo/No");
        m_highscorePhotoYes     = ChildFind<UITexture>("Highscore/Level/User/Photo/Yes");
        m_levelValue            = ChildFind<UILabel>("Highscore/Level/Block/Value");
        m_levelTrail            = ChildFind<UIWidget>("Highscore/Level/Trail");
        m_levelBlock            = ChildFind<UIWidget>("Highscore/Level/Block/Foreground");
        m_leaderboardOffline    = ChildFind<UIWidget>("Leaderboard/Offline");
        m_leaderboardLoading    = ChildFind<UIWidget>("Leaderboard/Loading");
        m_leaderboardAlone      = ChildFind<UIWidget>("Leaderboard/Alone");
        m_leaderboardFriends    = ChildFind<CMenuPlayScroll>("Leaderboard/Friends");
        CFacebookManager t_facebookManager = CFacebookManager.Get();
        
        //Inactive useless elements
        NGUITools.SetActive(m_gameCenter.gameObject, false);
        NGUITools.SetActive(m_like.gameObject,  true);
        // The four leaderboard panels all start hidden so the branch below can show exactly one of
        // them.
        NGUITools.SetActive(m_leaderboardOffline.gameObject, false);
        NGUITools.SetActive(m_leaderboardLoading.gameObject, false);
        NGUITools.SetActive(m_leaderboardAlone.gameObject, false);
        NGUITools.SetActive(m_leaderboardFriends.gameObject, false);
        // The name stays empty until LateUpdate sees a logged-in user.
        TextChange(m_highscoreName, string.Empty);
        
        //Set initial state
		if ((t_facebookManager != null) && t_facebookManager.LoggedIs() && (t_facebookManager.LeaderboardUserCountGet() > 1))
		{
            // A player already logged in with friends skips OFFLINE and LOADING, and the list is
            // rebuilt on the first LateUpdate.
            NGUITools.SetActive(m_leaderboardFriends.gameObject, true);
			m_state			= EState.FRIENDS_REBUILD;
		}
		else
		{
			// Sharing stays disabled until the OFFLINE state sees a login.
			m_facebookShare.Enable(false);
            NGUITools.SetActive(m_leaderboardOffline.gameObject, true);
            m_state    = EState.OFFLINE;
		}
	}
	
	
    public override void LateUpdate()
    {
        base.LateUpdate(); //Let AMenu to do its job

        // The ads widgets are toggled every frame, so a completed purchase shows without reopening
        // the menu.
        bool t_adsEnabled = CApplication.AdsEnabledCheck();
        NGUITools.SetActive(m_adsEnabled.gameObject, t_adsEnabled);
        NGUITools.SetActive(m_adsDisabled.gameObject, !t_adsEnabled);

        CFacebookManager t_facebookManager = CFacebookManager.Get();

        if (t_facebookManager == null)
        {
            // Without the manager, neither the highscore nor the leaderboard is updated this
            // frame.
            return;
        }

        //Update highscore
        int t_highscore = Mathf.Max(CApplication.HighscoreGet(), t_facebookManager.HighscoreServerGet());
        
        // The best of the local and server scores is shown, and this block runs only when that
        // best exceeds the stored value.
        if (t_highscore > m_userHighscore)
        {
            //Update server score
            CApplication t_application = CApplication.Get();

            if (t_application != null)
            {
                // Synchronisation is requested before the labels change.
                t_application.HighscoreSynchronize();
            }
            
            //Update labels
            m_userHighscore         = CApplication.HighscoreGet();
            // The label shows the combined best, while m_userHighscore keeps only the local value.
            m_highscoreValue.text   = string.Empty + t_highscore;
            
            int t_level     = CModeMove.ScoreLevelGet(t_highscore);
            // ScoreLevelGet is zero-based and the label is one-based, so level 0 displays as 1.
            m_levelValue.text   = string.Empty + (t_level + 1);
        
            // The trail and the block share one colour for the level.
            Color t_levelColor = CModeMove.LevelColorGet(t_level);
            m_levelTrail.color  = t_levelColor;
            m_levelBlock.color  = t_levelColor;
        }
        
        //Update user if he is logged
        bool t_loggedIs = t_facebookManager.LoggedIs();

        if (t_loggedIs)
        {
            TextChange(m_highscoreName, t_facebookManager.UserNameFirstGet());

            Texture2D t_facebookPicture = t_facebookManager.UserPictureGet();

            // Comparing against the current texture swaps the photo once, when a new picture
            // arrives, instead of every frame.
            if ((t_facebookPicture != null) && (t_facebookPicture != m_highscorePhotoYes.mainTexture))
            {
                NGUITools.SetActive(m_highscorePhotoNo.gameObject, false);
                NGUITools.SetActive(m_highscorePhotoYes.gameObject, true);
                m_highscorePhotoYes.mainTexture = t_facebookPicture;
            }
        }
        
        switch (m_state)
        {
		    case EState.OFFLINE:
			    // The leaderboard request goes out once, on the first frame a login is seen.
			    // LOADING then waits for LeaderboardReceived to change the state.
			    if (t_loggedIs)
			    {
				    m_facebookShare.Enable(true);
                    NGUITools.SetActive(m_leaderboardOffline.gameObject, false);
                    NGUITools.SetActive(m_leaderboardLoading.gameObject, true);
				    m_state = EState.LOADING;
				    
				    t_facebookManager.LeaderboardRequest(new LeaderboardDelegate(LeaderboardReceived));
			    }
			    break;
		
		    case EState.LOADING:
			    break;
		
		    case EState.FRIENDS_REBUILD:
                // The rebuild runs one LateUpdate after the friends panel was activated, then the
                // state settles in DONE.
                m_leaderboardFriends.Rebuild();
			    m_state = EState.DONE;
			    break;
		
		    case EState.DONE:
			    break;
		}
    }


    public override void Localize()
    {
        base.Localize();
        
        // Each path is relative to this menu and pairs a child label with its text key.
        Localize("Ads/Enabled/Label", DTextKey.NO_ADS);
        Localize("Ads/Disabled/Label", DTextKey.PREMIUM);
        Localize("Highscore/Level/Trail/Name", DTextKey.LEVEL_UC);
        Localize("Highscore/Buttons/Share/Label", DTextKey.FACEBOOK_SHARE);
        Localize("Button Play/Label", DTextKey.PLAY);
        Localize("Leaderboard/Offline/Connect/Button/Label", DTextKey.FACEBOOK_CONNECT);
        Localize("Leaderboard/Offline/Title", DTextKey.FACEBOOK_CONNECT_TITLE);
        Localize("Leaderboard/Loading/Label", DTextKey.LOADING);
        Localize("Leaderboard/Friends/View/Invite/Button/Label", DTextKey.FACEBOOK_INVITE);
        Localize("Leaderboard/Friends/View/Invite/Title",  DTextKey.FACEBOOK_INVITE_FRIENDS);
    }


	//---------------------------------------------------------------------
    private void LoginComplete(bool a_succeed)
    {
        PopupClose(false);

		// Unity's null check is also true for a destroyed label, so a login result that arrives
		// after the menu is gone, or before Start has run, stops after closing the popup.
		if (m_highscoreName == null)
		{
			return;
		}
		
        if (!a_succeed)
		{
			PopupErrorOpen(DTextKey.FACEBOOK_LOGIN_ERROR, DTextKey.FACEBOOK_LOGIN_ERROR_DESC);
		}
	}
	
	
	//---------------------------------------------------------------------
	private	void	LeaderboardReceived(bool a_succeed)
	{
		// This guard stops the callback when the widgets were destroyed or never found.
		if ((m_leaderboardOffline == null) || (m_leaderboardAlone == null) || (m_leaderboardFriends == null))
		{
			return;
		}

        NGUITools.SetActive(m_leaderboardOffline.gameObject, false);
        NGUITools.SetActive(m_leaderboardLoading.gameObject, false);

        int t_userCount = TManagerSingleton<CFacebookManager>.Get().LeaderboardUserCountGet();
        CAnalytics.EventLog("Facebook_Leaderboard", "Friend_Count", string.Empty + t_userCount);
		
		// A failed request, or one user or fewer, shows the alone panel and ends the state machine
		// in DONE.
		if (!a_succeed || (t_userCount <= 1))
		{
            NGUITools.SetActive(m_leaderboardAlone.gameObject, true);
			m_state = EState.DONE;
		}
		else
		{
            NGUITools.SetActive(m_leaderboardFriends.gameObject, true);
            // The next LateUpdate builds the list in the FRIENDS_REBUILD state.
            m_state = EState.FRIENDS_REBUILD;
		}
    }
    #endregion
}

#endregion
