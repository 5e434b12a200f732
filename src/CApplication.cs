/*
 * The application: the start class of the start scene, kept across scene loads. It loads the
 * settings storage, sets the resolution, the audio managers and Facebook up, starts the analytics
 * session and loads the menu scene. Every fixed frame it updates the managers explicitly, and it
 * hands the back key to the menus, then to the game. Pausing (or quitting) the application saves
 * the running game and the settings and ends the analytics session; resuming resumes it.
 * Everything kept between runs (settings, highscore, tutorial, invitations, ads, the saved game's
 * integrity) goes through CStorage under the keys below.
 */
using UnityEngine;

using System;


public class CApplication : TManagerSingleton<CApplication>
{
    private const string DEBUG_PRINT_SCOPE = "AP";

    // Scenes
    private const string SCENE_MENU = "Menu";
    private const string SCENE_GAME = "Game";

    // Sounds that every scene uses (Sounds/<folder>)
    private const string SOUNDS_PERSISTENT = "Menu";

    // Storage keys
    private const string KEY_SETTINGS_SOUND = "Settings_Sound";
    private const string KEY_SETTINGS_MUSIC = "Settings_Music";
    private const string KEY_SETTINGS_LANGUAGE = "Settings_Language";
    private const string KEY_GAME_INTEGRITY = "Game_Integrity";
    private const string KEY_HIGHSCORE = "Highscore";
    private const string KEY_TUTORIAL_COMPLETED = "Tutorial_Completed";
    private const string KEY_RATING_COUNTER = "Rating_Counter";
    private const string KEY_RATING_ASKED = "Rating_Asked";
    private const string KEY_LOGIN_COUNTER = "Login_Counter";
    private const string KEY_LOGIN_ASKED = "Login_Asked";
    private const string KEY_ADS_REMOVED = "Ads_Removed";

    /// <summary>
    /// Finished games before the play menu invites to rate the game, and to log in.
    /// </summary>
    private const int RATING_PLAY_COUNT_MIN = 5;
    private const int LOGIN_PLAY_COUNT_MIN = 3;

    /// <summary>
    /// Address schemes that the system opens by itself; any other (an app's own) may not open.
    /// </summary>
    private static readonly string[] URL_SCHEMES_OPENABLE = new string[]
    {
        "http:",
        "https:",
        "market:",
        "mailto:"
    };

    //--------------------------------------------------

    /// <summary>
    /// The menu that the menu scene opens first: the splash on the first load, then the one that
    /// MenuLoad asked for.
    /// </summary>
    private CMenuManager.EMenu m_menuFirst = CMenuManager.EMenu.SPLASH;
    private bool m_paused;
    /// <summary>
    /// The main camera that Detect last framed, so a new scene's camera is framed once.
    /// </summary>
    private Camera m_camera;

    // CORE ----------------------------------------------------------
    protected override void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);

        base.Awake();

        // Loaded here rather than in Start, so that the managers created after this one read the
        // stored settings in their own Awake (the language manager does).
        CStorage.Load();
    }

    protected void Start()
    {
        // Resolution
        CCamera.Detect();
        CMenuEditor.Load(ResolutionNameGet());

        // Audio
        CSoundManager soundManager = CSoundManager.Get();
        if (soundManager != null)
        {
            soundManager.Enable(SettingsSoundGet());
            soundManager.PersistentLoad(SOUNDS_PERSISTENT);
        }

        CMusicManager musicManager = CMusicManager.Get();
        if (musicManager != null)
        {
            musicManager.Enable(SettingsMusicGet());
        }

        CMusicSequencer musicSequencer = CMusicSequencer.Get();
        if (musicSequencer != null)
        {
            musicSequencer.Enable(SettingsMusicGet());
        }

        // Facebook
        CFacebookManager facebookManager = CFacebookManager.Get();
        if (facebookManager != null)
        {
            facebookManager.Initialize();
        }

        // Analytics
        CAnalytics.SessionStart();

        // Menu
        MenuLoad(CMenuManager.EMenu.SPLASH);
    }

    protected void FixedUpdate()
    {
        // A newly loaded scene's main camera is framed before anything reads positions through it.
        Camera camera = Camera.main;
        if (camera != null && camera != m_camera)
        {
            m_camera = camera;
            CCamera.Detect();
        }

        CMenuManager menuManager = CMenuManager.Get();
        if (menuManager != null)
        {
            menuManager.ExplicitUpdate();
        }

        CGameManager gameManager = CGameManager.Get();
        if (gameManager != null)
        {
            gameManager.ExplicitUpdate();
        }

        CFacebookManager facebookManager = CFacebookManager.Get();
        if (facebookManager != null)
        {
            facebookManager.ExplicitUpdate();
        }

        CSoundManager soundManager = CSoundManager.Get();
        if (soundManager != null)
        {
            soundManager.ExplicitUpdate();
        }

        CMusicManager musicManager = CMusicManager.Get();
        if (musicManager != null)
        {
            musicManager.ExplicitUpdate();
        }

        CMusicSequencer musicSequencer = CMusicSequencer.Get();
        if (musicSequencer != null)
        {
            musicSequencer.ExplicitUpdate();
        }
    }

    protected void Update()
    {
        // BACK KEY: the menus take it first, then the game.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            bool taken = false;

            CMenuManager menuManager = CMenuManager.Get();
            if (menuManager != null)
            {
                taken = menuManager.OnButtonBack();
            }

            if (!taken)
            {
                CGameManager gameManager = CGameManager.Get();
                if (gameManager != null)
                {
                    gameManager.OnButtonBack();
                }
            }
        }
    }

    private void OnApplicationPause(bool a_paused)
    {
        if (a_paused)
        {
            Pause();
        }
        else
        {
            Resume();
        }
    }

    private void OnApplicationQuit()
    {
        Pause();
    }

    public void Pause()
    {
        if (m_paused)
        {
            return;
        }

        m_paused = true;

        // The running game first: its integrity is kept in the settings saved next.
        CGameManager gameManager = CGameManager.Get();
        if (gameManager != null)
        {
            gameManager.Save();
        }

        Save();

        CAnalytics.SessionEnd();
    }

    public void Resume()
    {
        if (!m_paused)
        {
            return;
        }

        m_paused = false;

        CAnalytics.SessionResume();
    }

    public static void Quit()
    {
        Application.Quit();
    }

    // SCENES --------------------------------------------------------
    public CMenuManager.EMenu MenuFirstGet()
    {
        return m_menuFirst;
    }

    public void MenuLoad(CMenuManager.EMenu a_menu)
    {
        m_menuFirst = a_menu;

        Application.LoadLevel(SCENE_MENU);
    }

    public void GameLoad()
    {
        Application.LoadLevel(SCENE_GAME);
    }

    // STORAGE -------------------------------------------------------
    public static void Save()
    {
        CStorage.Save();
    }

    public static string GameIntegrityGet()
    {
        return CStorage.Get(KEY_GAME_INTEGRITY, string.Empty);
    }

    public static void GameIntegritySet(string a_integrity)
    {
        CStorage.Set(KEY_GAME_INTEGRITY, a_integrity);
    }

    // SETTINGS ------------------------------------------------------
    public static int SettingsSoundGet()
    {
        return CStorage.Get(KEY_SETTINGS_SOUND, 1);
    }

    public static void SettingsSoundSet(int a_enabled)
    {
        CStorage.Set(KEY_SETTINGS_SOUND, a_enabled);
    }

    public static int SettingsMusicGet()
    {
        return CStorage.Get(KEY_SETTINGS_MUSIC, 1);
    }

    public static void SettingsMusicSet(int a_enabled)
    {
        CStorage.Set(KEY_SETTINGS_MUSIC, a_enabled);
    }

    public static bool SettingsLanguageCheck()
    {
        return CStorage.Check(KEY_SETTINGS_LANGUAGE);
    }

    public static CLanguageManager.ELanguage SettingsLanguageGet()
    {
        return (CLanguageManager.ELanguage)CStorage.Get(KEY_SETTINGS_LANGUAGE, (int)CLanguageManager.ELanguage.NONE);
    }

    public static void SettingsLanguageSet(CLanguageManager.ELanguage a_language)
    {
        CStorage.Set(KEY_SETTINGS_LANGUAGE, (int)a_language);
    }

    // HIGHSCORE -----------------------------------------------------
    public static int HighscoreGet()
    {
        return CStorage.Get(KEY_HIGHSCORE, 0);
    }

    public static void HighscoreUpdate(int a_score)
    {
        if (a_score <= HighscoreGet())
        {
            return;
        }

        CStorage.Set(KEY_HIGHSCORE, a_score);

        CFacebookManager facebookManager = CFacebookManager.Get();
        if (facebookManager != null)
        {
            facebookManager.HighscoreUpdate(a_score);
        }
    }

    public static int HighscoreLevelGet()
    {
        // Numbered from 1, as the play menu shows it.
        return CModeMove.ScoreLevelGet(HighscoreGet()) + 1;
    }

    public void HighscoreSynchronize()
    {
        CFacebookManager facebookManager = CFacebookManager.Get();
        if (facebookManager == null)
        {
            return;
        }

        // A higher score on Facebook becomes the local one, then the local one is sent.
        int highscoreServer = facebookManager.HighscoreServerGet();
        if (highscoreServer > HighscoreGet())
        {
            CStorage.Set(KEY_HIGHSCORE, highscoreServer);
            Save();
        }

        facebookManager.HighscoreUpdate(HighscoreGet());
    }

    // TUTORIAL ------------------------------------------------------
    public static bool TutorialCheck()
    {
        return CStorage.Get(KEY_TUTORIAL_COMPLETED, 0) == 0;
    }

    public static void TutorialComplete()
    {
        CStorage.Set(KEY_TUTORIAL_COMPLETED, 1);

        CAnalytics.EventLog(DEvent.TUTORIAL_COMPLETE);

        Save();
    }

    // INVITATIONS ---------------------------------------------------
    public static void RatingCounterIncrease()
    {
        CStorage.Set(KEY_RATING_COUNTER, RatingPlayCountGet() + 1);
    }

    public static int RatingPlayCountGet()
    {
        return CStorage.Get(KEY_RATING_COUNTER, 0);
    }

    public static bool RatingDisplayCheck()
    {
        return CStorage.Get(KEY_RATING_ASKED, 0) == 0 && RatingPlayCountGet() >= RATING_PLAY_COUNT_MIN;
    }

    public static void RatingAsked()
    {
        CStorage.Set(KEY_RATING_ASKED, 1);

        Save();
    }

    public static void LoginCounterIncrease()
    {
        CStorage.Set(KEY_LOGIN_COUNTER, CStorage.Get(KEY_LOGIN_COUNTER, 0) + 1);
    }

    public static bool LoginDisplayCheck()
    {
        if (CStorage.Get(KEY_LOGIN_ASKED, 0) != 0 || CStorage.Get(KEY_LOGIN_COUNTER, 0) < LOGIN_PLAY_COUNT_MIN)
        {
            return false;
        }

        CFacebookManager facebookManager = CFacebookManager.Get();

        return facebookManager != null && !facebookManager.LoggedIs();
    }

    public static void LoginAsked()
    {
        CStorage.Set(KEY_LOGIN_ASKED, 1);

        Save();
    }

    // ADS -----------------------------------------------------------
    public static void AdsRemove()
    {
        CStorage.Set(KEY_ADS_REMOVED, 1);

        Save();
    }

    public static bool AdsEnabledCheck()
    {
        return CStorage.Get(KEY_ADS_REMOVED, 0) == 0;
    }

    public static bool AdsDisplayCheck()
    {
        if (!AdsEnabledCheck())
        {
            return false;
        }

        // True only when an interstitial is already loaded; otherwise a load is asked for.
        CAdManager adManager = CAdManager.Get();

        return adManager != null && adManager.InterstitialLoad();
    }

    public static void AdsDisplay(AdDelegate a_delegate)
    {
        CAdManager adManager = CAdManager.Get();
        if (adManager != null)
        {
            adManager.InterstitialShow(a_delegate);
        }
    }

    // RESOLUTION ----------------------------------------------------
    public static DResolution.EType ResolutionGet()
    {
        // The larger art only on tall screens with the memory for it.
        if (Screen.height > DResolution.HEIGHT_HD_MAX && SystemInfo.systemMemorySize >= DResolution.SYSTEM_MEMORY_UD_MIN)
        {
            return DResolution.EType.UD;
        }

        return DResolution.EType.HD;
    }

    public static string ResolutionNameGet()
    {
        return DResolution.NameGet(ResolutionGet());
    }

    public static float ResolutionUiRatioGet()
    {
        return DResolution.UiRatioGet(ResolutionGet());
    }

    public static bool ResolutionLowIs()
    {
        return Screen.height < DResolution.HEIGHT_LOW_MIN;
    }

    public static float CameraUiSizeGet()
    {
        // The interface is laid out for the same least height as the game, so it grows with the
        // game camera: 1 when the layout fits by height, more on narrower screens.
        return CCamera.HeightHalfGet() / CCamera.HeightHalfMinGet();
    }

    // URL -----------------------------------------------------------
    public static void UrlOpen(string a_url)
    {
        Application.OpenURL(a_url);
    }

    public static bool UrlOpenableIs(string a_url)
    {
        if (a_url != null)
        {
            for (int i = 0; i < URL_SCHEMES_OPENABLE.Length; i++)
            {
                if (a_url.StartsWith(URL_SCHEMES_OPENABLE[i], StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static void EmailOpen(string a_subject, string a_body)
    {
        string url = "mailto:?subject=" + Uri.EscapeDataString(a_subject) + "&body=" + Uri.EscapeDataString(a_body);

        UrlOpen(url);
    }
}
