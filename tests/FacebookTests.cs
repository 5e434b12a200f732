// Facebook sign-in, leaderboard, invite, share and logout, and the parsing of the answers.
using System.IO;
using UnityEngine;
using Xunit;

public class FacebookTests
{
    [Fact]
    public void SignInFromTheLoginPopupShowsTheUserAndPostsAHigherHighscore()
    {
        using (Session session = new Session())
        {
            session.Run("wait 9");
            CApplication.TutorialComplete();
            // A local highscore of 3000 is set before sign-in, and three login counter increases
            // with the tutorial done bring up the login popup on the first Play.
            CApplication.HighscoreUpdate(3000);
            for (int i = 0; i < 3; i++)
            {
                CApplication.LoginCounterIncrease();
            }
            session.Run("tap Main/Top/Buttons/Play", "wait 0.5");
            // The wait overlay must be up straight after the tap; two seconds later the answer is
            // in and both popups are gone.
            Assert.True(ServiceTests.TapShows(session, "Info/Background/Login/Yes", "ui Wait"));
            string output = session.Run("wait 2");
            Assert.False(session.Shows("ui Info") || session.Shows("ui Wait"));
            Assert.True(session.Shows("ui Play/Highscore/Level/User/Name \"Robin\""));
            Assert.True(session.Shows("Play/Highscore/Level/User/Photo/Yes"));
            // Sign-in also hands the user's gender on to analytics, and the higher local score is
            // posted.
            Assert.Contains("analytics: Flurry_setGender f", output);
            Assert.Contains("facebook: score posted 3000", output);
        }
    }

    [Fact]
    public void LeaderboardGoesFromOfflineThroughLoadingToTheFriends()
    {
        using (Session session = ServiceTests.PlayMenuOpen(0))
        {
            // Before sign-in the leaderboard offers only the connect button.
            Assert.True(session.Shows("Play/Leaderboard/Offline/Connect/Button"));

            // Signed in, then offline: the request fails and the player is alone.
            session.Run("tap Play/Leaderboard/Offline/Connect/Button", "offline", "wait 0.7");
            // 0.7 seconds in, the request is still pending and the loading view shows; half a
            // second more and it has failed.
            Assert.True(session.Shows("Play/Leaderboard/Loading"));
            session.Run("wait 0.5");
            Assert.False(session.Shows("Play/Leaderboard/Loading"));
            Assert.True(session.Shows("Play/Leaderboard/Alone"));

            // Online again, the play menu asks again.
            session.Run("online", "tap Play/Top/Home", "tap Main/Top/Buttons/Play", "wait 1.5");
            string[] names = { "Sasha", "Alex", "Robin", "Jamie" };
            string[] scores = { "5400", "3120", "1850", "960" };
            // Rows come highest score first, ranked from 1; only the name label of the signed-in
            // player's row is drawn in the leaderboard violet.
            for (int i = 0; i < names.Length; i++)
            {
                string item = "Play/Leaderboard/Friends/View/User" + i;
                Assert.True(session.Shows("ui " + item + "/Rank \"" + (i + 1) + "\""));
                Assert.True(session.Shows("ui " + item + "/Name \"" + names[i] + "\""));
                Assert.True(session.Shows("ui " + item + "/Score \"" + scores[i] + "\""));
                // The label colour is compared with DColor.VIOLET_LEADERBOARD cast to Color, so
                // exactly one of the four rows must match.
                Assert.Equal(names[i] == "Robin", session.Player.UiFind(item + "/Name").GetComponent<UILabel>().color.Equals((Color)DColor.VIOLET_LEADERBOARD));
            }
            // Four friends give rows User0 to User3; no fifth row exists, and the invite button
            // follows the list.
            Assert.False(session.Shows("User4"));
            Assert.True(session.Shows("Play/Leaderboard/Friends/View/Invite/Button"));

            // Built again: the same rows in the same places, the old ones gone.
            Vector3 invite = session.Player.UiFind("Play/Leaderboard/Friends/View/Invite").position;
            // Rebuild is called directly; the invite position taken before must match after, and a
            // single User0 rank label shows the old rows were removed rather than stacked.
            session.Player.UiFind("Play/Leaderboard/Friends").GetComponent<CMenuPlayScroll>().Rebuild();
            Assert.Single(session.Screen("Friends/View/User0/Rank"));
            Assert.False(session.Shows("User4"));
            Assert.Equal(invite, session.Player.UiFind("Play/Leaderboard/Friends/View/Invite").position);

            // Opened again: the friends at once, with the pictures kept from the first time.
            session.Run("tap Play/Top/Home", "tap Main/Top/Buttons/Play");
            // No wait runs after the tap, so the four photos under Friends must come from what was
            // kept from the first load.
            Assert.Equal(4, session.Screen("/Photo/Yes").FindAll(line => line.Contains("Friends")).Count);
        }
    }

    [Fact]
    public void InviteShareAndLogout()
    {
        using (Session session = new Session())
        {
            session.Run("wait 9");
            CApplication.TutorialComplete();
            // Connecting from the main menu shows the wait overlay; two seconds later the user's
            // name and photo fill the button.
            Assert.True(ServiceTests.TapShows(session, "Main/Top/Buttons/Facebook/Connect", "ui Wait"));
            session.Run("wait 2");
            Assert.True(session.Shows("ui Main/Top/Buttons/Facebook/Info/Name \"Robin\""));
            Assert.True(session.Shows("Main/Top/Buttons/Facebook/Info/Photo/Yes"));

            session.Run("tap Main/Top/Buttons/Play", "wait 1");
            // Invite sends an app request with its fixed message; Share posts a feed item whose
            // name is the score with the level.
            Assert.Contains("facebook: app request \"Join me!\"", session.Run("tap Play/Leaderboard/Friends/View/Invite/Button", "wait 1"));
            Assert.Contains("facebook: feed post link=\"http://www.game-share.example\" name=\"1850 points (level 3)\"",
                session.Run("tap Play/Highscore/Buttons/Share", "wait 1"));

            // The settings are reached by dragging the main scroll view by 480 and tapping its
            // icon.
            session.Run("tap Play/Top/Home", "drag Main/Scroll/View 480", "wait 1", "tap Main/Scroll/View/Settings/Icon", "wait 1");
            // Logout signs out and hides its own button; back on the main menu, Connect is offered
            // again in place of the user info.
            Assert.Contains("facebook: signed out", session.Run("tap Default/Background/Settings/Buttons/Logout"));
            Assert.False(session.Shows("Settings/Buttons/Logout"));
            session.Run("back", "wait 1");
            Assert.True(session.Shows("Main/Top/Buttons/Facebook/Connect"));
            Assert.False(session.Shows("Main/Top/Buttons/Facebook/Info"));
        }
    }

    [Fact]
    public void AnswersAreParsed()
    {
        string dataPath = SocialStandIn.DataPath;
        // A unique file name in the temp folder keeps repeated runs from sharing a file.
        string file = Path.Combine(Path.GetTempPath(), "facebook-test-" + System.Guid.NewGuid().ToString("N") + ".json");
        // The answer file gives the user a score of 800 and four friends: names with spaces, one
        // friend with score 0 and one with no score.
        File.WriteAllText(file, "{\"app_id\":\"9\",\"me\":{\"id\":\"1\",\"name\":\"Kim Lee\",\"first_name\":\"Kim\",\"score\":800},\"friends\":["
            + "{\"id\":\"2\",\"name\":\"Mary Ann Smith\",\"score\":500},{\"id\":\"3\",\"name\":\"Cher\",\"score\":300},"
            + "{\"id\":\"4\",\"name\":\"Zed Zero\",\"score\":0},{\"id\":\"5\",\"name\":\"Ned New\"}]}");
        SocialStandIn.DataPath = file;
        try
        {
            using (Session session = ServiceTests.PlayMenuOpen(300))
            {
                // A lower local highscore takes the server's, and is never posted.
                string output = session.Run("tap Play/Leaderboard/Offline/Connect/Button", "wait 2");
                // The local 300 is below the server's 800, so the server value replaces it and
                // nothing is posted.
                Assert.DoesNotContain("score posted 300", output);
                Assert.Equal(800, CApplication.HighscoreGet());
                Assert.True(session.Shows("ui Play/Highscore/Level/Score \"800\""));

                // First names cut at the space, scores of 0 left out.
                string[] names = { "Kim", "Mary", "Cher" };
                // Rows follow the score, 800 then 500 then 300; each name keeps only the part
                // before its first space.
                for (int i = 0; i < names.Length; i++)
                {
                    Assert.True(session.Shows("ui Play/Leaderboard/Friends/View/User" + i + "/Name \"" + names[i] + "\""));
                }
                // Neither the zero-score friend nor the friend with no score gets a row, so User3
                // is absent.
                Assert.False(session.Shows("User3"));

                // Error codes read from the messages: an answer that comes after the logout.
                CFacebookManager facebook = CFacebookManager.Get();
                bool? received = null;
                // The request is sent and the user is logged out before its answer comes; the
                // failure logs code 401, read from the message text, and the callback gets false.
                facebook.LeaderboardRequest(a_succeed => received = a_succeed);
                facebook.Logout();
                Assert.Contains("analytics: Flurry_logError Leaderboard 401 401 Unauthorized: not signed in", session.Run("wait 1"));
                Assert.False(received);

                // No code in the message: 0.
                output = session.Run("offline", "tap Play/Top/Home", "tap Main/Top/Buttons/Facebook/Connect", "wait 1");
                // A message with no status number is logged with code 0.
                Assert.Contains("analytics: Flurry_logError Login 0 Login failed: Network unreachable: the phone is offline", output);
            }
        }
        finally
        {
            SocialStandIn.DataPath = dataPath;
            File.Delete(file);
        }
    }
}
