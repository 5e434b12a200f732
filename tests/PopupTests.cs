// The settings, like, help, credits, error and invitation popups, and the rules behind them.
using System.Globalization;
using UnityEngine;
using Xunit;

public class PopupTests
{
    /// <summary>
    /// Scroll view of the main menu; the Settings, Like and Help icons sit under it, and dragging
    /// it brings the hidden ones into reach.
    /// </summary>
    private const string SCROLL = "Main/Scroll/View";
    private const string SETTINGS = "Default/Background/Settings/";
    private const string LIKE = "Default/Background/Like/";
    private const string HELP = "Default/Background/Help/";
    /// <summary>
    /// A whole tap command rather than a path, so tests can put it straight into a Run list to sign
    /// in.
    /// </summary>
    private const string CONNECT = "tap Main/Top/Buttons/Facebook/Connect";

    // A first run in English, on the main menu.
    private static Session Open()
    {
        // The session's first start takes its language from the current culture, so the invariant
        // culture makes the menu open in English no matter what machine runs the tests.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Session session = new Session();
        // Nine seconds is enough to get past the splash to the main menu.
        session.Run("wait 9");
        return session;
    }

    private static string SettingsOpen(Session a_session)
    {
        // Drags by 480 to bring the Settings icon into view and opens it. Dragging back by the
        // same amount leaves the scroll view as it was. Returns what those commands printed.
        return a_session.Run("drag " + SCROLL + " 480", "tap " + SCROLL + "/Settings/Icon", "wait 0.5", "drag " + SCROLL + " -480");
    }

    // The Off and On icons' colours: V violet, G gray.
    private static string Icons(Session a_session, string a_item)
    {
        string icons = string.Empty;
        foreach (string button in new string[] { "/Off/Icon", "/On/Icon" })
        {
            Color32 color = a_session.Player.UiFind(SETTINGS + "Items/" + a_item + button).GetComponent<UISprite>().color;
            // A colour that matches neither violet nor gray gives "?", so a failing assertion
            // shows which icon was off. Violet is matched on red and green, gray on red only.
            icons += color.r == DColor.VIOLET.r && color.g == DColor.VIOLET.g ? "V" : color.r == DColor.GRAY.r ? "G" : "?";
        }
        return icons;
    }

    [Fact]
    public void SettingsSwitchSoundMusicAndLanguageAndKeepThem()
    {
        using (Session session = Open())
        {
            SettingsOpen(session);
            // "GV" means Off gray and On violet, so sound and music start switched on.
            Assert.Equal("GV", Icons(session, "Sound"));
            Assert.Equal("GV", Icons(session, "Music"));
            Assert.True(CMusicManager.Get().PlayingIs());

            session.Run("tap " + SETTINGS + "Items/Sound/Off", "tap " + SETTINGS + "Items/Music/Off");
            Assert.Equal("VG", Icons(session, "Sound"));
            Assert.Equal("VG", Icons(session, "Music"));
            Assert.False(CMusicManager.Get().PlayingIs());

            // With the music off, switching the language must not start any audio.
            Assert.DoesNotContain("audio:", session.Run("tap " + SETTINGS + "Items/Language/Button"));
            Assert.True(session.Shows("ui Main/Top/Buttons/Play/Label \"Jouer\""));
            Assert.True(session.Shows("ui " + SETTINGS + "Title/Label \"Réglages\""));
            // The Logout button only appears once signed in.
            Assert.False(session.Shows("Logout"));
            session.Run("back");

            // Kept as the popup closes, even when the app is then killed.
            session.Start();
            // No music at launch, so the Off setting was kept.
            Assert.DoesNotContain("audio:", session.Run("wait 9"));
            Assert.True(session.Shows("ui Main/Top/Buttons/Play/Label \"Jouer\""));
            SettingsOpen(session);
            Assert.Equal("VG", Icons(session, "Music"));
            Assert.Contains("audio: Main", session.Run("tap " + SETTINGS + "Items/Music/On"));
            Assert.Equal("GV", Icons(session, "Music"));
            // The language button switches languages, and its label names the current one. Tapping
            // it again from French gives back English.
            session.Run("tap " + SETTINGS + "Items/Language/Button");
            Assert.True(session.Shows("ui " + SETTINGS + "Items/Language/Button/Label \"English\""));
        }
    }

    [Fact]
    public void SettingsRestoreWaitsThenClosesOrShowsTheErrorAndLogoutFollowsTheLogin()
    {
        using (Session session = Open())
        {
            SettingsOpen(session);
            // The restore opens the Wait popup and logs a Menu_Wait event. The Wait popup has no
            // close button, so the player can't dismiss it.
            Assert.Contains("Menu_Wait", session.Run("tap " + SETTINGS + "Buttons/Restore", "wait 0.1"));
            Assert.True(session.Shows("ui Wait"));
            Assert.False(session.Shows("Wait/Background/Button Close"));
            // Online, the restore finishes within a second. Both Wait and Error are gone, and the
            // settings popup is still open beneath them.
            session.Run("wait 1");
            Assert.False(session.Shows("ui Wait"));
            Assert.False(session.Shows("ui Error"));
            Assert.True(session.Shows("ui " + SETTINGS + "Buttons/Restore"));

            // Offline, the restore answers an error.
            session.Run("offline", "tap " + SETTINGS + "Buttons/Restore", "wait 1");
            Assert.False(session.Shows("ui Wait"));
            Assert.True(session.Shows("ui Error/Background/Error/Title \"Restore failed\""));
            // Closes the error, closes the settings, then signs in so the Logout button appears
            // the next time the settings open.
            session.Run("online", "tap Error/Background/Error/Button", "back", CONNECT, "wait 1");

            SettingsOpen(session);
            Assert.True(session.Shows("ui " + SETTINGS + "Buttons/Logout/Label \"Log out\""));
            Assert.Contains("facebook: signed out", session.Run("tap " + SETTINGS + "Buttons/Logout"));
            Assert.False(session.Shows("Logout"));
        }
    }

    [Fact]
    public void LikeOpensEachAddressAndSharesOnlyWhenLoggedIn()
    {
        using (Session session = Open())
        {
            session.Run("tap " + SCROLL + "/Like/Icon");
            // Sharing on Facebook can't be tapped until the player is signed in. The other four
            // buttons each print the URL they open.
            Assert.Contains("not tappable", session.Run("tap " + LIKE + "Share/Background/Facebook"));
            Assert.Contains("url: market://details?id=", session.Run("tap " + LIKE + "Rate/Background/Store"));
            Assert.Contains("url: mailto:?subject=", session.Run("tap " + LIKE + "Share/Background/Mail"));
            Assert.Contains("url: http://", session.Run("tap " + LIKE + "Follow/Background/Web"));
            Assert.Contains("url: https://www.facebook.com/", session.Run("tap " + LIKE + "Follow/Background/Facebook"));
            session.Run("tap Default/Background/Button Close");
            Assert.False(session.Shows("ui Default"));

            // Signs in, then reopens the Like popup so the Facebook share button can be tapped.
            session.Run(CONNECT, "wait 1", "tap " + SCROLL + "/Like/Icon");
            Assert.Contains("facebook: feed post", session.Run("tap " + LIKE + "Share/Background/Facebook", "wait 1"));
        }
    }

    [Fact]
    public void HelpTurnsItsNinePagesAndCloses()
    {
        using (Session session = Open())
        {
            session.Run("drag " + SCROLL + " -480", "tap " + SCROLL + "/Help/Icon", "wait 0.5");
            Assert.True(session.Shows("ui " + HELP + "Pages/Label \"[48C90E]1[0C7BC2]/9\""));
            Assert.True(session.Shows("ui " + HELP + "Scheme/Text/Background/Title \"PAINT CHAINS\""));
            // Previous is hidden on the first page and Next on the last one.
            Assert.False(session.Shows("Pages/Previous"));
            session.Run("tap " + HELP + "Pages/Next");
            Assert.True(session.Shows("ui " + HELP + "Pages/Label \"[48C90E]2[0C7BC2]/9\""));
            Assert.True(session.Shows("ui " + HELP + "Pages/Previous"));
            // Seven more taps on Next go from page 2 to page 9.
            for (int i = 0; i < 7; i++)
            {
                session.Run("tap " + HELP + "Pages/Next");
            }
            Assert.True(session.Shows("ui " + HELP + "Pages/Label \"[48C90E]9[0C7BC2]/9\""));
            Assert.True(session.Shows("ui " + HELP + "Tips/Colors"));
            Assert.False(session.Shows("Pages/Next"));
            session.Run("tap " + HELP + "Pages/Previous");
            Assert.True(session.Shows("ui " + HELP + "Pages/Label \"[48C90E]8[0C7BC2]/9\""));
            Assert.True(session.Shows("ui " + HELP + "Scheme/Text/Background/Title \"COMBOS\""));
            session.Run("tap Default/Background/Button Close");
            Assert.False(session.Shows("ui Default"));
        }
    }

    [Fact]
    public void CreditsReplaceTheSettingsInTheirPopup()
    {
        using (Session session = Open())
        {
            SettingsOpen(session);
            // Credits log a Menu_Credits event and take the settings' place in the same Default
            // popup. Back then closes the whole popup rather than returning to the settings.
            Assert.Contains("Menu_Credits", session.Run("tap " + SETTINGS + "Buttons/Credits", "wait 0.1"));
            Assert.False(session.Shows("ui Default/Background/Settings"));
            Assert.True(session.Shows("ui Default/Background/Credits/Version \"Version 1.0.6\""));
            session.Run("back");
            Assert.False(session.Shows("ui Default"));
        }
    }

    [Fact]
    public void ErrorFollowsAFailedLoginAndOkCloses()
    {
        using (Session session = Open())
        {
            // Offline sign-in: the Wait popup is up a tenth of a second in, and the error replaces
            // it after the attempt fails.
            session.Run("offline", CONNECT, "wait 0.1");
            Assert.True(session.Shows("ui Wait"));
            session.Run("wait 1");
            Assert.True(session.Shows("ui Error/Background/Error/Title \"Connection failed\""));
            Assert.False(session.Shows("ui Wait"));
            session.Run("tap Error/Background/Error/Button");
            Assert.False(session.Shows("ui Error"));
            // The Connect button stays, since no sign-in happened.
            Assert.True(session.Shows("ui Main/Top/Buttons/Facebook/Connect"));

            // Back online, the next sign-in succeeds.
            Assert.Contains("facebook: signed in", session.Run("online", CONNECT, "wait 1"));
        }
    }

    [Fact]
    public void ErrorFollowsAFailedPurchase()
    {
        using (Session session = Open())
        {
            // Completing the tutorial makes Play open the play menu instead of the tutorial.
            CApplication.TutorialComplete();
            // The store answers that the purchase was not paid, so ads stay enabled.
            session.Run("tap Main/Top/Buttons/Play", "tap Play/Ads/Enabled", "wait 1");
            Assert.True(session.Shows("ui Error/Background/Error/Title \"Purchase failed\""));
            Assert.True(CApplication.AdsEnabledCheck());

            // The popup's overlay takes a tap on what lies under it.
            Assert.Contains("tap: not tappable Play/Ads/Enabled", session.Run("tap Play/Ads/Enabled", "wait 1"));
            Assert.Single(session.Screen("ui Error/Background/Error/Title"));
            session.Run("back");
            Assert.False(session.Shows("ui Error"));
        }
    }

    [Fact]
    public void InvitationsOpenTheStoreSayNoThanksOnceAndConnect()
    {
        using (Session session = Open())
        {
            CApplication.TutorialComplete();
            // Five increments of both counters make Play bring up the rating invitation first.
            // That popup has no close button.
            for (int i = 0; i < 5; i++)
            {
                CApplication.RatingCounterIncrease();
                CApplication.LoginCounterIncrease();
            }
            session.Run("tap Main/Top/Buttons/Play", "wait 0.5");
            Assert.False(session.Shows("ui Info/Background/Button Close"));
            Assert.Contains("url: " + DUrl.RATE_ANDROID_GOOGLE, session.Run("tap Info/Background/Rate/Yes"));
            Assert.False(session.Shows("ui Info"));

            // The next Play brings the login invitation. After "No" and a restart, Play opens the
            // play menu with no invitation, so the refusal is stored.
            session.Run("back", "tap Main/Top/Buttons/Play", "wait 0.5");
            Assert.True(session.Shows("ui Info/Background/Login/Title/Label \"Play with friends\""));
            session.Run("tap Info/Background/Login/No");
            Assert.False(session.Shows("ui Info"));
            session.Restart();
            session.Run("wait 9", "tap Main/Top/Buttons/Play", "wait 0.5");
            Assert.True(session.Shows("ui Play"));
            Assert.False(session.Shows("ui Info"));
        }
        using (Session session = Open())
        {
            CApplication.TutorialComplete();
            // The login counter alone, raised three times, is enough for the login invitation to
            // come up.
            for (int i = 0; i < 3; i++)
            {
                CApplication.LoginCounterIncrease();
            }
            session.Run("tap Main/Top/Buttons/Play", "wait 0.5");
            Assert.Contains("facebook: signed in", session.Run("tap Info/Background/Login/Yes", "wait 1"));
            Assert.False(session.Shows("ui Info"));
            Assert.False(session.Shows("ui Wait"));
            Assert.True(CFacebookManager.Get().LoggedIs());
        }
    }
}
