/*
 * Wraps the Facebook SDK for login, the player's profile, permission checks, high score posting, a
 * friends leaderboard, invites and feed shares. Initialize must run first: FB.Init's callback sets
 * the initialized flag, and the public request methods check it along with the login state. Login
 * stores a delegate and a high score; ExplicitUpdate, polled each frame, notices the new login
 * once and starts the permission, profile and high score requests. Each FB.API reply comes back
 * through a private callback that parses the JSON text and stores results in fields the getters
 * read. Most callbacks report failures to analytics through ErrorLog.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using Facebook.MiniJSON;

public delegate void LoginDelegate(bool a_succeed);
public delegate void LeaderboardDelegate(bool a_succeed);

public class CFacebookManager : TManagerSingleton<CFacebookManager>
{
	private const string DEBUG_PRINT_SCOPE = "FB";
	public const int USER_COUNT_MAX = 100;
	public const int PICTURES_CACHED_COUNT_MAX = 12;
	private const string ERROR_HIGHSCORE_RECEIVED = "Highscore_Received";
	private const string ERROR_HIGHSCORE_RECORDED = "Highscore_Recorded";
	private const string ERROR_LEADERBOARD = "Leaderboard";
	private const string ERROR_LOGIN = "Login";
	private const string ERROR_PERMISSIONS = "Permissions";
	private const string ERROR_USER_INFO = "User_Info";
	private const string ERROR_USER_PICTURE = "User_Picture";
	/// <summary>
	/// Held from Login until LoginCompleted calls it; it is not cleared afterwards.
	/// </summary>
	private LoginDelegate LoginDelegate;
	/// <summary>
	/// Set by LeaderboardRequest and cleared once LeaderboardReceived calls it, so each request
	/// gets one reply; a newer request replaces a pending one.
	/// </summary>
	private LeaderboardDelegate LeaderboardDelegate;
	private bool m_initialized;
	private bool m_loginDetected;
	private bool m_publishActionsAllowed;
	private string m_userNameFirst;
	private Texture2D m_userPicture;
	/// <summary>
	/// High score passed to Login, sent to HighscoreUpdate once ExplicitUpdate sees the login; -1
	/// means none.
	/// </summary>
	private int m_loginHighscore = -1;
	/// <summary>
	/// Score waiting to be posted, or -1 when none is pending; HighscoreUpdate drops any lower
	/// value, and HighscoreReceived or HighscoreRecorded reset it to -1.
	/// </summary>
	private int m_highscoreClient = -1;
	/// <summary>
	/// Last score read from the /me/scores reply; -1 until one is read or when the reply has no
	/// score.
	/// </summary>
	private int m_highscoreServer = -1;
	/// <summary>
	/// Fixed pool of user objects that LeaderboardReceived fills in place; only the first
	/// m_leaderboardUserCount entries are valid.
	/// </summary>
	private CFacebookUser[] m_leaderboard = new CFacebookUser[USER_COUNT_MAX];
	private int m_leaderboardUserCount;
	/// <summary>
	/// Picture cache with no eviction: once all slots are used, further pictures are ignored until
	/// Logout resets the count.
	/// </summary>
	private CFacebookUserPicture[] m_picturesCached = new CFacebookUserPicture[PICTURES_CACHED_COUNT_MAX];
	private int m_picturesCachedCount;
	
	/// <summary>
	/// Preallocates every leaderboard and picture slot so the callbacks can overwrite fields
	/// without null checks; the object survives scene loads.
	/// </summary>
	protected override void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
		base.Awake();
		for (int i = 0; i < USER_COUNT_MAX; ++i)
		{
			m_leaderboard[i] = new CFacebookUser();
		}
		for (int i = 0; i < PICTURES_CACHED_COUNT_MAX; ++i)
		{
			m_picturesCached[i] = new CFacebookUserPicture();
		}
	}

	public void Initialize()
	{
		FB.Init(InitializeCompleted, ApplicationVisibilityChanged);
	}
	
	public bool InitializedIs()
	{
		return m_initialized;
	}
	
	public override void ExplicitUpdate()
	{
		if (!InitializedIs())
			return;
		// Login completes asynchronously, so the first update that sees the logged-in state starts
		// the follow-up requests; m_loginDetected limits them to once per login until Logout
		// clears it.
		if (!m_loginDetected)
		{
			if (LoggedIs())
			{
				PermissionsRequest();
				UserInfoRequest();
				HighscoreUpdate(m_loginHighscore);
				m_loginDetected = true;
			}
		}
	}

	/// <summary>
	/// Returns false and does nothing when not initialized or already logged in; otherwise asks for
	/// publish_actions and returns true before the login finishes.
	/// </summary>
	public bool Login(int a_highscore, LoginDelegate a_delegate)
	{
		if (InitializedIs())
			if (!LoggedIs())
			{
				LoginDelegate = a_delegate;
				m_loginHighscore = a_highscore;
				FB.Login("publish_actions", LoginCompleted);
				return true;
			}
		return false;
	}
	
	public bool LoggedIs()
	{
		return FB.IsLoggedIn;
	}
	
	public void Logout()
	{
		if (InitializedIs())
		if (LoggedIs())
		{
			// Clears the profile, leaderboard count, picture count and flags so the next login
			// starts fresh and ExplicitUpdate repeats its requests.
			m_userNameFirst = null;
			m_userPicture = null;
			LeaderboardInvalidate();
			m_picturesCachedCount = 0;
			m_loginDetected = false;
			m_publishActionsAllowed = false;
			FB.Logout();
		}
	}
	
	private void PermissionsRequest()
	{
		if (InitializedIs())
		if (LoggedIs())
			FB.API("/me/permissions", HttpMethod.GET, PermissionsReceived);
	}
	
	private void UserInfoRequest()
	{
		if (InitializedIs())
		if (LoggedIs())
			FB.API("/me", HttpMethod.GET, UserInfoReceived);
	}
	
	public string UserNameFirstGet()
	{
		return m_userNameFirst;
	}
	
	public Texture2D UserPictureGet()
	{
		return m_userPicture;
	}

	/// <summary>
	/// The reply goes straight to the caller's delegate; pass the texture to UserPictureCache to
	/// keep it.
	/// </summary>
	public void UserPictureRequest(string a_id, FacebookDelegate a_delegate)
	{
		if (InitializedIs())
		if (LoggedIs())
			FB.API("/" + a_id + "/picture?width=64&height=64", HttpMethod.GET, a_delegate);
	}

	/// <summary>
	/// Ignores the picture when the cache is full or the id is already stored, so the first picture
	/// for an id wins.
	/// </summary>
	public void UserPictureCache(string a_userId, Texture2D a_picture)
	{
		if (m_picturesCachedCount >= PICTURES_CACHED_COUNT_MAX)
			return;
		if (UserPictureCachedGet(a_userId) != null)
			return;
		m_picturesCached[m_picturesCachedCount].m_id = a_userId;
		m_picturesCached[m_picturesCachedCount].m_picture = a_picture;
		++m_picturesCachedCount;
	}
	
	public Texture2D UserPictureCachedGet(string a_userId)
	{
		for (int i = 0; i < m_picturesCachedCount; ++i)
		{
			CFacebookUserPicture cached = m_picturesCached[i];
			if (a_userId.CompareTo(cached.m_id) == 0)
				return cached.m_picture;
		}
		return null;
	}

	public bool UserCurrentIs(string a_id)
	{
		return a_id.CompareTo(FB.UserId) == 0;
	}
	
	public void Invite(string a_title, string a_message)
	{
		if (InitializedIs())
		if (LoggedIs())
			FB.AppRequest(a_message, null, null, null, null, string.Empty, a_title, Completed);
	}
	
	public void MessageShare(string a_appName, string a_appUrl, string a_title, string a_description, string a_picture, string a_type)
	{
		if (InitializedIs())
		if (LoggedIs())
			FB.Feed(string.Empty, a_appUrl, a_title, a_appName, a_description, a_picture, string.Empty, string.Empty, string.Empty, a_type, null, Completed);
	}

	/// <summary>
	/// The value is kept even when no request can be sent. Example: with nothing pending (-1), a
	/// call with 250 stores it and fetches the server score; a call with 200 before the reply is
	/// dropped. A call with -1 posts nothing, since HighscoreReceived needs a positive pending
	/// score, so it only refreshes m_highscoreServer.
	/// </summary>
	public void HighscoreUpdate(int a_value)
	{
		if (a_value < m_highscoreClient)
			return;
		m_highscoreClient = a_value;
		if (InitializedIs())
		if (LoggedIs())
			FB.API("/me/scores", HttpMethod.GET, HighscoreReceived);
	}
	
	public int HighscoreServerGet()
	{
		return m_highscoreServer;
	}
	
	private void HighscoreDelete()
	{
		if (InitializedIs())
		if (LoggedIs())
		if (m_publishActionsAllowed)
				FB.API("/me/scores", HttpMethod.DELETE, Completed);
	}
	
	public void LeaderboardRequest(LeaderboardDelegate a_delegate)
	{
		if (InitializedIs())
		if (LoggedIs())
		{
			LeaderboardDelegate = a_delegate;
			// Requests the app-wide scores list; the reply refills the leaderboard pool.
			FB.API("/" + FB.AppId + "/scores", HttpMethod.GET, LeaderboardReceived);
		}
	}
	
	public void LeaderboardInvalidate()
	{
		m_leaderboardUserCount = 0;
	}
	
	/// <summary>
	/// Returns null for an index outside 0 to count-1; a returned object is a pool slot that the
	/// next leaderboard reply overwrites.
	/// </summary>
	public CFacebookUser LeaderboardUserGet(int a_index)
	{
		if (a_index >= 0)
		if (a_index < m_leaderboardUserCount)
		if (m_leaderboard[a_index] != null)
			return m_leaderboard[a_index];
		return null;
	}
	
	public int LeaderboardUserCountGet()
	{
		return m_leaderboardUserCount;
	}

	/// <summary>
	/// Parses the reply JSON and returns its top-level data array, or null when there is no result
	/// or text.
	/// </summary>
	private List<object> DataGet(FBResult a_result)
	{
		if (a_result != null)
		if (a_result.Text != null)
		{
			DebugLog(a_result.Text);
			Dictionary<string, object> dictionary = Json.Deserialize(a_result.Text) as Dictionary<string, object>;
			return dictionary["data"] as List<object>;
		}
		return null;
	}

	private Dictionary<string, object> DataRowGet(List<object> a_data, int a_index)
	{
		if (a_data != null)
		if (a_index >= 0)
		if (a_index < a_data.Count)
			return a_data[a_index] as Dictionary<string, object>;
		return null;
	}
	
	/// <summary>
	/// A null key yields -1; a missing row or key also yields -1 through DictionaryRead.
	/// </summary>
	private void DataRead(List<object> a_data, int a_index, string a_key, out int a_value)
	{
		if (a_key != null)
		{
			Dictionary<string, object> row = DataRowGet(a_data, a_index);
			DictionaryRead(row, a_key, out a_value);
		}
		else
		{
			a_value = -1;
		}
	}
	
	private Dictionary<string, object> DictionaryGet(FBResult a_result)
	{
		if (a_result != null)
		if (a_result.Text != null)
		{
			DebugLog(a_result.Text);
			return Json.Deserialize(a_result.Text) as Dictionary<string, object>;
		}
		return null;
	}
	
	/// <summary>
	/// A missing dictionary or key gives -1; a present value that is not an integer gives 0,
	/// because int.TryParse writes 0 on failure, so a score of "abc" reads as 0.
	/// </summary>
	private void DictionaryRead(Dictionary<string, object> a_dictionary, string a_key, out int a_value)
	{
		if (a_dictionary != null)
		if (a_key != null)
		if (a_dictionary.ContainsKey(a_key))
		{
			int.TryParse(a_dictionary[a_key].ToString(), out a_value);
			return;
		}
		a_value = -1;
	}
	
	private void DictionaryRead(Dictionary<string, object> a_dictionary, string a_key, out string a_value)
	{
		if (a_dictionary != null)
		if (a_key != null)
		if (a_dictionary.ContainsKey(a_key))
		{
			a_value = a_dictionary[a_key].ToString();
			return;
		}
		a_value = string.Empty;
	}
	
	/// <summary>
	/// Reads one level down, as with row["user"]["id"]; gives an empty string if the outer key is
	/// missing or is not an object, or if the inner key is missing.
	/// </summary>
	private void DictionaryRead(Dictionary<string, object> a_dictionary, string a_keyFirst, string a_keySecond, out string a_value)
	{
		if (a_dictionary != null)
		if (a_keyFirst != null)
		if (a_dictionary.ContainsKey(a_keyFirst))
		{
			Dictionary<string, object> dictionary = a_dictionary[a_keyFirst] as Dictionary<string, object>;
			if (dictionary != null)
			{
				DictionaryRead(dictionary, a_keySecond, out a_value);
				return;
			}
		}
		a_value = string.Empty;
	}
	
	/// <summary>
	/// Calls to this method are dropped unless the DEBUG_CONSOLE symbol is defined.
	/// </summary>
	[Conditional("DEBUG_CONSOLE")]
	private void DebugPrint(String a_message)
	{
	}
	
	private void DebugLog(String a_message)
	{
	}

	/// <summary>
	/// Result handler for fire-and-forget requests; it ignores the reply.
	/// </summary>
	private void Completed(FBResult a_result)
	{
		if (a_result.Error != null)
			return;
	}
	
	private void InitializeCompleted()
	{
		m_initialized = true;
	}

	/// <summary>
	/// Visibility callback passed to FB.Init: pauses the application when told it is hidden and
	/// resumes it when visible.
	/// </summary>
	private void ApplicationVisibilityChanged(bool a_visible)
	{
		CApplication app = TManagerSingleton<CApplication>.Get();
		if (a_visible)
			app.Resume();
		else
			app.Pause();
	}
	
	/// <summary>
	/// Only reports the outcome to the Login caller; ExplicitUpdate starts the follow-up requests.
	/// </summary>
	private void LoginCompleted(FBResult a_result)
	{
		bool success = a_result.Error == null;
		if (!success)
			ErrorLog(ERROR_LOGIN, a_result.Error);
		if (LoginDelegate != null)
			LoginDelegate(success);
	}

	private void PermissionsReceived(FBResult a_result)
	{
		if (a_result.Error != null)
		{
			ErrorLog(ERROR_PERMISSIONS, a_result.Error);
			return;
		}
		List<object> data = DataGet(a_result);
		int allowed = 0;
		// Reads publish_actions from the first data row as an integer; any positive value enables
		// score posting and deletion, and only Logout sets the flag back to false.
		DataRead(data, 0, "publish_actions", out allowed);
		if (allowed > 0)
		{
			m_publishActionsAllowed = true;
		}
	}

	private void UserInfoReceived(FBResult a_result)
	{
		if (a_result.Error != null)
		{
			ErrorLog(ERROR_USER_INFO, a_result.Error);
			return;
		}
		Dictionary<string, object> dictionary = DictionaryGet(a_result);
		string gender;
		DictionaryRead(dictionary, "gender", out gender);
		// Gender goes to analytics only when present.
		if (gender.CompareTo(string.Empty) != 0)
			CAnalytics.GenderSet(gender);
		string first_name;
		DictionaryRead(dictionary, "first_name", out first_name);
		// The profile picture is requested only after a first name is found.
		if (first_name.CompareTo(string.Empty) != 0)
		{
			m_userNameFirst = first_name;
			FB.API("/me/picture", HttpMethod.GET, UserPictureReceived);
		}
	}
	
	private void UserPictureReceived(FBResult a_result)
	{
		if (a_result.Error != null)
		{
			ErrorLog(ERROR_USER_PICTURE, a_result.Error);
			return;
		}
		if (a_result.Texture == null)
			return;
		m_userPicture = a_result.Texture;
	}

	private void HighscoreReceived(FBResult a_result)
	{
		if (a_result.Error != null)
		{
			ErrorLog(ERROR_HIGHSCORE_RECEIVED, a_result.Error);
			return;
		}
		List<object> data = DataGet(a_result);
		// The first row's score becomes the server score, or -1 when absent.
		DataRead(data, 0, "score", out m_highscoreServer);
		// Posts only when publishing is allowed, the pending score is positive and not below the
		// server's. Example: pending 300 with server 250 posts 300; pending 200 with server 250
		// clears the pending score without posting.
		if (m_publishActionsAllowed && m_highscoreClient > 0 && m_highscoreClient >= m_highscoreServer)
		{
			var variables = new Dictionary<string, string>(){{"score", m_highscoreClient.ToString()}};
			FB.API("/me/scores", HttpMethod.POST, HighscoreRecorded, variables);
		}
		else
		{
			m_highscoreClient = -1;
		}
	}
	
	private void HighscoreRecorded(FBResult a_result)
	{
		// Cleared before the error check so that a failed post still lets HighscoreUpdate take any
		// new value.
		m_highscoreClient = -1;
		if (a_result.Error != null)
		{
			ErrorLog(ERROR_HIGHSCORE_RECORDED, a_result.Error);
			return;
		}
	}
	
	private void LeaderboardReceived(FBResult a_result)
	{
		bool success = a_result.Error == null;
		if (!success)
		{
			ErrorLog(ERROR_LEADERBOARD, a_result.Error);
		}
		else
		{
			List<object> data = DataGet(a_result);
			if (data != null)
			{
				// The old count is dropped only when the reply has data, so a reply without data
				// keeps the previous entries.
				m_leaderboardUserCount = 0;
				for (int i = 0; i < data.Count; ++i)
				{
					Dictionary<string, object> row = DataRowGet(data, i);
					if (row != null)
					{
						// Fills the next pool slot in place; the index advances only for rows with
						// a positive score, so the next row overwrites a zero-score row.
						CFacebookUser user = m_leaderboard[m_leaderboardUserCount];
						DictionaryRead(row, "user", "id", out user.m_id);
						DictionaryRead(row, "score", out user.m_score);
						string name = string.Empty;
						DictionaryRead(row, "user", "name", out name);
						// Keeps only the first word of the name: "Ann Lee" becomes "Ann".
						int spaceIndex = name.IndexOf(' ');
						if (spaceIndex < 0)
							user.m_name = name;
						else
							user.m_name = name.Substring(0, spaceIndex);
						// Rank counts only kept rows, so skipped zero-score rows leave no gaps in
						// 1, 2, 3.
						user.m_rank = m_leaderboardUserCount + 1;
						if (user.m_score > 0)
						{
							++m_leaderboardUserCount;
							// Stops once every pool slot is filled.
							if (m_leaderboardUserCount >= USER_COUNT_MAX)
								break;
						}
					}
				}
			}
		}
		// Called on failure too, with false, then cleared so the delegate fires once per request.
		if (LeaderboardDelegate != null)
		{
			LeaderboardDelegate(success);
			LeaderboardDelegate = null;
		}
	}
	
	/// <summary>
	/// Uses the first whole-number token in the message as the error code, or 0 when there is none.
	/// Example: "Error: 190 token" splits into Error, an empty token, 190 and token, and logs code
	/// 190.
	/// </summary>
	private void ErrorLog(string a_errorId, string a_message)
	{
		if (a_message != null)
		{
			char[] delimiters = new char[]{' ', '(', ')', '[', ']', '=', ':', '_', '-'};
			string[] strings = a_message.Split(delimiters);
			if (strings != null)
			{
				for (int i = 0; i < strings.Length; ++i)
				{
					string s = strings[i];
					int code = 0;
					if (s != null)
					if (int.TryParse(s, out code))
					{
						CAnalytics.ErrorLog(a_errorId, code, a_message);
						return;
					}
				}
			}
		}
		CAnalytics.ErrorLog(a_errorId, 0, a_message);
	}
}
