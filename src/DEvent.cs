/// <summary>
/// Collects the string identifiers passed around as events: menu screens opened by button clicks,
/// like-screen and social or game-service actions, ad purchase actions, analytics events, and the
/// parameter keys and result values sent with tracked events. Every member is a const string, so
/// nothing here holds state. Other code is expected to send and match these values.
/// </summary>
public class DEvent
{
	// MenuManager : Button clicked
	public const string MENU_SPLASH = "Menu_Splash";
	public const string MENU_MAIN	= "Menu_Main";
	public const string MENU_PLAY	= "Menu_Play";
	public const string MENU_SETTINGS = "Menu_Settings";
	public const string MENU_CREDITS = "Menu_Credits";
	public const string MENU_LIKE = "Menu_Like";
	public const string MENU_HELP = "Menu_Help";
	public const string MENU_ERROR = "Menu_Error";
	public const string MENU_WAIT = "Menu_Wait";
	public const string MENU_RATE = "Menu_Rate";
	public const string MENU_LOGIN = "Menu_Login";

	// MenuLikeButtons : Button clicked
	public const string LIKE_RATE = "Like_Rate";
	public const string LIKE_MAIL_SHARE = "Like_Mail_Share";
	public const string LIKE_FACEBOOK_SHARE = "Like_Facebook_Share";
	public const string LIKE_WEB_FOLLOW = "Like_Web_Follow";
	public const string LIKE_FACEBOOK_FOLLOW = "Like_Facebook_Follow";

	/// <summary>
	/// Social sharing, invite, leaderboard and game-service actions follow the like-screen buttons
	/// with no header of their own.
	/// </summary>
	public const string FACEBOOK_CONNECT = "Facebook_Connect";
	public const string FACEBOOK_LEADERBOARD = "Facebook_Leaderboard";
	public const string FACEBOOK_INVITE = "Facebook_Invite";
	public const string FACEBOOK_SHARE = "Facebook_Share";
	public const string FACEBOOK_LOGOUT = "Facebook_Logout";
	public const string GAME_CENTER_AUTHENTICATE = "Game_Center_Authenticate";
	public const string GAME_CENTER_SHOW = "Game_Center_Show";

	// MenuPlayButtons : Button clicked
	public const string PURCHASE_ADS = "Purchase_Ads";
	/// <summary>
	/// Carries the outcome of an ad-removal purchase rather than a button click.
	/// </summary>
	public const string PURCHASE_ADS_RESULT = "Purchase_Ads_Result";
	public const string PURCHASE_RESTORE = "Purchase_Restore";

	// Track : Analytics
	public const string HELP_PAGE = "Help_Page";
	public const string TUTORIAL_OPEN = "Tutorial_Open";
	public const string TUTORIAL_PAGE = "Tutorial_Page";
	public const string TUTORIAL_REVIEWED = "Tutorial_Reviewed";
	public const string TUTORIAL_COMPLETE = "Tutorial_Complete";
	public const string INGAME_PLAY = "Ingame_Play";
	public const string INGAME_CHAIN = "Ingame_Chain";
	public const string INGAME_LEVEL = "Ingame_Level";
	public const string INGAME_CONTINUE = "Ingame_Continue";
	public const string INGAME_QUIT = "Ingame_Quit";
	public const string INGAME_RESTORED = "Ingame_Restored";
	/// <summary>
	/// Tracks which provider showed an interstitial ad. KEY_AD_ACTION below is available to
	/// describe what happened with it.
	/// </summary>
	public const string AD_INTERSTITIAL_MOB = "Ad_Interstitial_Mob";
	public const string AD_INTERSTITIAL_CHARTBOOST = "Ad_Interstitial_Chartboost";

	// Track variables
	public const string KEY_FRIEND_COUNT = "Friend_Count";
	public const string KEY_CHAIN_TYPE = "Chain_Type";
	public const string KEY_LEVEL = "Level";
	public const string KEY_LEVEL_START = "Level_Start";
	public const string KEY_LEVEL_END = "Level_End";
	public const string KEY_HIGHSCORE_LEVEL = "Highscore_Level";
	/// <summary>
	/// Has the same string as HELP_PAGE, and KEY_TUTORIAL_PAGE matches TUTORIAL_PAGE. Only the
	/// context, event name or parameter key, tells them apart.
	/// </summary>
	public const string KEY_HELP_PAGE = "Help_Page";
	public const string KEY_TUTORIAL_PAGE = "Tutorial_Page";
	public const string KEY_SUCCEED = "Succeed";
	public const string KEY_PLAY_COUNT = "Play_Count";
	public const string KEY_AD_ACTION = "Ad_Action";
	public const string KEY_RESULT = "Result";
	/// <summary>
	/// These are values rather than keys. They suit parameters such as KEY_SUCCEED or KEY_RESULT.
	/// </summary>
	public const string TRUE = "True";
	public const string FALSE = "False";
	public const string OK = "Ok";
	public const string CANCELED = "Canceled";
	public const string ERROR = "Error";
}
