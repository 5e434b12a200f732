// The start, the main menu and the play menu, and the rules of the invitations.
using System.Globalization;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Opens the play menu once the tutorial is done; before that it opens the tutorial instead, as
    /// the scroll test checks with Tutorial_Open.
    /// </summary>
    private const string PLAY = "tap Main/Top/Buttons/Play";
    /// <summary>
    /// Prefix for the main menu's scrolling items: "drag" commands move this view, and taps reach
    /// the items inside it.
    /// </summary>
    private const string SCROLL = "Main/Scroll/View";

    // A first run in English, left on the main menu when a_wait.
    private static Session Open(bool a_wait = true)
    {
        // The culture is set before the session is created, so the whole run, start included, uses
        // it.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Session session = new Session();
        if (a_wait)
        {
            // Nine seconds is past the splash, which gives way to Menu_Main at about 2.6 s in the
            // start test, so the main menu is up.
            session.Run("wait 9");
        }
        return session;
    }

    /// <summary>
    /// Reads the three page dots as a string, "o" for a dot whose red channel is zero and "-"
    /// otherwise; "-o-" thus means the middle page is current.
    /// </summary>
    private static string Dots(Session a_session)
    {
        string dots = string.Empty;
        for (int i = 0; i < 3; i++)
        {
            Color32 color = a_session.Player.UiFind("Main/Scroll/Pages/" + i).GetComponent<UISprite>().color;
            dots += color.r == 0 ? "o" : "-";
        }
        return dots;
    }

    [Fact]
    public void StartShowsSplashThenMainMenuAndResumesASavedGame()
    {
        using (Session session = Open(false))
        {
            // Timing matters: at 2.4 s the interstitial has been requested and the logo still
            // shows, and 0.2 s later the main menu has replaced the splash.
            Assert.Contains("ad: interstitial requested", session.Run("wait 2.4"));
            Assert.True(session.Shows("ui Splash/Logo"));
            Assert.Contains("Menu_Main", session.Run("wait 0.2"));
            Assert.False(session.Shows("ui Splash"));
            Assert.True(session.Shows("ui Main/Top/Buttons/Play"));

            // The tutorial must be marked done first, or Play would open the tutorial; after four
            // seconds in game, a restart resumes that game rather than showing the menu.
            CApplication.TutorialComplete();
            session.Run(PLAY, "tap Play/Button Play", "wait 4");
            session.Restart();
            Assert.Contains("Ingame_Restored", session.Run("wait 9"));
            Assert.NotNull(CGameManager.Get());
            Assert.False(session.Shows("ui Main"));
        }
    }

    [Fact]
    public void MainMenuScrollsItsItemsPlaysAndQuits()
    {
        using (Session session = Open())
        {
            Assert.True(session.Shows("ui Main/Top/Buttons/Facebook/Connect/Label \"Connect\""));
            Assert.Equal("-o-", Dots(session));
            // Only the current page's item takes taps: Settings and Like sit on other pages until
            // a drag brings them in.
            Assert.Contains("not tappable", session.Run("tap " + SCROLL + "/Settings/Icon"));
            Assert.Contains("Menu_Like", session.Run("tap " + SCROLL + "/Like/Icon", "back"));

            // A drag of 480 moves one page to the left; the drag of -960 below then moves two
            // pages to the right.
            session.Run("drag " + SCROLL + " 480");
            Assert.Equal("o--", Dots(session));
            Assert.Contains("not tappable", session.Run("tap " + SCROLL + "/Like/Icon"));
            Assert.Contains("Menu_Settings", session.Run("tap " + SCROLL + "/Settings/Icon", "back"));

            session.Run("drag " + SCROLL + " -960");
            Assert.Equal("--o", Dots(session));
            Assert.Contains("Menu_Help", session.Run("tap " + SCROLL + "/Help/Icon", "back"));
            Assert.False(session.Shows("ui Default"));

            // With the tutorial not yet done, Play leads to the tutorial; the restart and
            // TutorialComplete then let Play reach the play menu.
            Assert.Contains("Tutorial_Open", session.Run(PLAY, "wait 1"));

            session.Restart();
            session.Run("wait 9");
            CApplication.TutorialComplete();
            Assert.Contains("Menu_Play", session.Run(PLAY));
            Assert.Contains("Menu_Main", session.Run("back", "wait 0.1"));
            // Back on the main menu quits the player.
            session.Run("back");
            Assert.True(session.Player.QuitIs());
        }
    }

    [Fact]
    public void PlayMenuShowsHighscoreLeadsOnAndInvitesToRateUntilAnswered()
    {
        using (Session session = Open())
        {
            CApplication.TutorialComplete();
            CApplication.HighscoreUpdate(2500);
            session.Run(PLAY, "wait 0.5");
            Assert.True(session.Shows("ui Play/Highscore/Level/Score \"2500\""));
            Assert.True(session.Shows("ui Play/Highscore/Level/Block/Value \"3\""));
            Color32 color = session.Player.UiFind("Play/Highscore/Level/Block/Foreground").GetComponent<UISprite>().color;
            // The level block's foreground is compared on red, green and blue only, so its alpha
            // may differ from DColor.GREEN's.
            Assert.Equal(new byte[] { DColor.GREEN.r, DColor.GREEN.g, DColor.GREEN.b }, new byte[] { color.r, color.g, color.b });
            Assert.False(session.Shows("ui Info"));

            Assert.Contains("Menu_Help", session.Run("tap Play/Top/Help", "back"));
            Assert.Contains("Menu_Like", session.Run("tap Play/Highscore/Buttons/Like", "back"));
            Assert.Contains("Menu_Main", session.Run("tap Play/Top/Home"));
            Assert.True(session.Shows("ui Main/Top/Buttons/Play"));

            // Five increases make the rating invitation show; leaving it with back keeps it
            // pending, while tapping No answers it and stops it.
            for (int i = 0; i < 5; i++)
            {
                CApplication.RatingCounterIncrease();
            }
            session.Run(PLAY, "wait 0.5");
            Assert.True(session.Shows("ui Info/Background/Rate/Title/Label \"Rate us\""));
            session.Run("back", "back", PLAY, "wait 0.5");
            Assert.True(session.Shows("ui Info/Background/Rate"));
            session.Run("tap Info/Background/Rate/No", "back", PLAY, "wait 0.5");
            Assert.False(session.Shows("ui Info"));

            Assert.Contains("Ingame_Play", session.Run("tap Play/Button Play", "wait 1"));
            Assert.NotNull(CGameManager.Get());
        }
    }

    [Fact]
    public void InvitationsNeedEnoughFinishedGamesNoAnswerAndNoLogin()
    {
        using (Session session = Open())
        {
            // The login check turns true only once the counter reaches 3, at i = 4; the rating
            // check stays false through i = 5 and turns true after the fifth increase.
            for (int i = 1; i <= 5; i++)
            {
                Assert.Equal(i > 3, CApplication.LoginDisplayCheck());
                Assert.Equal(i > 5, CApplication.RatingDisplayCheck());
                CApplication.RatingCounterIncrease();
                CApplication.LoginCounterIncrease();
            }
            Assert.True(CApplication.RatingDisplayCheck());
            CApplication.RatingAsked();
            Assert.False(CApplication.RatingDisplayCheck());

            // Tapping Connect clears the login check; after a restart it is true again, while the
            // answered rating invitation stays off.
            session.Run("tap Main/Top/Buttons/Facebook/Connect", "wait 0.5");
            Assert.False(CApplication.LoginDisplayCheck());
            session.Run("wait 0.5");
            session.Restart();
            session.Run("wait 9");
            Assert.True(CApplication.LoginDisplayCheck());
            Assert.False(CApplication.RatingDisplayCheck());
            CApplication.LoginAsked();
            Assert.False(CApplication.LoginDisplayCheck());
        }
    }
}
