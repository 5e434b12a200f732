// No-ads purchase, interstitial ads, analytics, sound and music, languages, and the rules under them.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    // The no-ads product's identifier, as the game names it to the store.
    private static readonly string ProductAds = ((string[])typeof(CStoreManager).GetField("PRODUCT_IDENTIFIERS", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))[0];

    // Taps as the player does, but looks at the screen before the answer's frame: what shows meanwhile.
    internal static bool TapShows(Session a_session, string a_path, string a_text)
    {
        // UICamera.Tap acts at once without advancing a frame, so Shows sees the screen before the
        // result is handled. The short wait afterwards lets that result arrive.
        UICamera.Tap(a_session.Player.UiFind(a_path).gameObject);
        bool shown = a_session.Shows(a_text);
        a_session.Run("wait 0.02");
        return shown;
    }

    internal static Session PlayMenuOpen(int a_highscore = 0)
    {
        Session session = new Session();
        session.Run("wait 9");
        CApplication.TutorialComplete();
        // Highscore defaults to 0 and is set before the play menu opens, so the menu can show it.
        CApplication.HighscoreUpdate(a_highscore);
        session.Run("tap Main/Top/Buttons/Play", "wait 0.5");
        return session;
    }

    // What the game code run by the action prints.
    private static string Printed(Session a_session, System.Action a_action)
    {
        // Output grows without limit, so the text already there is skipped. Removing "\r" lets
        // comparisons use "\n" line breaks.
        int start = a_session.Output().Length;
        a_action();
        return a_session.Output().Substring(start).Replace("\r", string.Empty);
    }

    // The audio source of a manager's object that holds the clip.
    private static AudioSource Source(string a_manager, string a_clip)
    {
        // Inactive children are included. Null means no source holds the clip, which the tests
        // read as music that has stopped and been removed.
        return GameObject.Find(a_manager).transform.GetComponentsInChildren<AudioSource>(true).FirstOrDefault(source => source.clip != null && source.clip.name == a_clip);
    }

    [Fact]
    public void NoAdsPurchaseFailsAndAdsStayOn()
    {
        using (Session session = PlayMenuOpen())
        {
            Assert.True(TapShows(session, "Play/Ads/Enabled", "ui Wait"));
            // The store's refusal is already printed on the tap's own frame, before any wait.
            Assert.Contains("store: purchase " + ProductAds + " not paid", session.Output());
            session.Run("wait 1");
            Assert.False(session.Shows("ui Wait"));
            Assert.True(session.Shows("ui Error/Background/Error/Title \"Purchase failed\""));
            session.Run("tap Error/Background/Error/Button", "wait 0.5");
            Assert.False(session.Shows("ui Error"));
            Assert.True(session.Shows("ui Play/Ads/Enabled/Label \"No ads\""));
            // Ads still on, so an interstitial comes before the game.
            Assert.Contains("ad: interstitial shown", session.Run("tap Play/Button Play", "wait 1"));
        }
    }

    [Fact]
    public void InterstitialLoadedAtTheSplashShowsBeforeAGame()
    {
        using (Session session = new Session())
        {
            string output = session.Run("wait 9");
            // The ad is requested and loaded during the splash, on consecutive lines.
            Assert.Contains("ad: interstitial requested\nad: interstitial loaded", output.Replace("\r", string.Empty));
            CApplication.TutorialComplete();
            session.Run("tap Main/Top/Buttons/Play", "tap Play/Button Play", "wait 0.02");
            // The Wait popup covers the screen while the interstitial is up. Two seconds later the
            // ad has closed, the level music has started and the board's blocks are drawn.
            Assert.True(session.Shows("ui Wait"));
            Assert.Contains("ad: interstitial shown", session.Output());
            output = session.Run("wait 2");
            Assert.Contains("analytics: Flurry_logEventWithParameter Ad_Interstitial_Mob Ad_Action Closed", output);
            Assert.Contains("audio: Level01", output);
            Assert.False(session.Shows("ui Wait"));
            Assert.True(session.Shows("sprite CBlock"));
        }
    }

    [Fact]
    public void AnalyticsSessionAndEvents()
    {
        using (Session session = new Session())
        {
            // The session start is printed while the Session is being built, before any Run.
            Assert.Contains("analytics: Flurry_startSession API_KEY_ANDROID 1.0.6", session.Output());
            Assert.Contains("analytics: Flurry_logEvent Menu_Splash", session.Output());
            Assert.Contains("analytics: Flurry_logEvent Menu_Main", session.Run("wait 9"));
            // Pausing ends the analytics session and resuming restarts it. Play without a
            // completed tutorial opens the tutorial and starts the timed Ingame_Play event.
            Assert.Contains("analytics: Flurry_endSession", session.Run("pause"));
            Assert.Contains("analytics: Flurry_resumeSession API_KEY_ANDROID", session.Run("resume"));
            string output = session.Run("tap Main/Top/Buttons/Play", "wait 1");
            Assert.Contains("analytics: Flurry_logTimedEvent Ingame_Play", output);
            Assert.Contains("analytics: Flurry_logEvent Tutorial_Open", output);
            Assert.Contains("analytics: Flurry_endSession", session.Run("quit"));
        }
    }

    [Fact]
    public void SoundsAndMusicPlayAndAreSilentWhenSwitchedOff()
    {
        using (Session session = PlayMenuOpen())
        {
            Assert.Contains("audio: Main", session.Output());
            Assert.Contains("audio: Level01", session.Run("tap Play/Button Play", "wait 3"));
            Assert.Contains("audio: BlockSelect01", session.Run("swipe 1,-1.625"));
            // Expected pan is 1/3.5 ≈ 0.2857, compared to three decimal places, for the block
            // selected by this swipe.
            Assert.Equal(1f / 3.5f, Source("CSoundManager", "BlockSelect01").pan, 3);

            // Leaves the game, goes home, scrolls to Settings and switches off both sound and
            // music.
            session.Run("back", "tap Ingame/Background/IngameQuit/Yes", "wait 1", "tap Play/Top/Home", "drag Main/Scroll/View 480", "wait 1",
                "tap Main/Scroll/View/Settings/Icon", "wait 1",
                "tap Default/Background/Settings/Items/Sound/Off", "tap Default/Background/Settings/Items/Music/Off");
            // Passes whether the Main source is gone or merely silent.
            Assert.False(Source("CMusicManager", "Main") != null && Source("CMusicManager", "Main").isPlaying);
            string output = session.Run("back", "tap Main/Top/Buttons/Play", "tap Play/Button Play", "wait 3", "swipe 1,-1.625", "wait 1");
            // A whole menu and game round prints no audio at all.
            Assert.DoesNotContain("audio:", output);
        }
    }

    // A first start on a system whose language is the culture's.
    private static Session SessionInCulture(string a_culture)
    {
        // The culture only matters while the Session is built, because that is when the player
        // starts. It is restored in finally so later tests keep their own culture, and this is
        // safe because the assembly disables test parallelization.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(a_culture);
        try
        {
            return new Session();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void LanguageDetectedOnTheFirstStartThenKept()
    {
        using (Session session = SessionInCulture("fr-FR"))
        {
            session.Run("wait 9");
            Assert.True(session.Shows("ui Main/Top/Buttons/Play/Label \"Jouer\""));
            // The restart runs under the restored culture, so "Jouer" can only come from the
            // stored language.
            session.Restart();
            session.Run("wait 9");
            Assert.True(session.Shows("ui Main/Top/Buttons/Play/Label \"Jouer\""));
        }

        using (Session session = SessionInCulture("de-DE"))
        {
            session.Run("wait 9");
            // German culture gets the English label.
            Assert.True(session.Shows("ui Main/Top/Buttons/Play/Label \"Play\""));
        }
    }

    // The interstitial provider of each game played: a load failure switches it (a second one back), a showing
    // returns to the primary; a game whose provider has nothing loaded yet starts without an ad.
    [Fact]
    public void AdProviderSwitchesOnLoadFailuresAndBackAfterAShowing()
    {
        using (Session session = PlayMenuOpen())
        {
            List<string> shown = new List<string>();
            // Null sends an empty command instead of a network switch, so that game runs in the
            // previous network state. Pass by pass: offline Mob, online nothing loaded, still
            // online Chartboost, offline Mob, and so on, as in the expected list.
            foreach (string network in new[] { "offline", "online", null, "offline", null, "online", null })
            {
                string output = session.Run(network ?? string.Empty, "tap Play/Button Play", "wait 2", "back", "tap Ingame/Background/IngameQuit/Yes", "wait 1");
                // Each game is classed by the provider name in its analytics lines. "-" means no
                // interstitial was shown.
                shown.Add(output.Contains("Ad_Interstitial_Mob") ? "Mob" : output.Contains("Ad_Interstitial_Chartboost") ? "Chartboost" : "-");
            }
            Assert.Equal(new[] { "Mob", "-", "Chartboost", "Mob", "-", "-", "Mob" }, shown);
        }
    }

    [Fact]
    public void StoreResultsAreParsed()
    {
        using (Session session = PlayMenuOpen())
        {
            CStoreManager store = CStoreManager.Get();
            GameObject plugIn = GameObject.Find("CStoreManager");
            List<string> seen = new List<string>();
            // A cancel, a bare "ok" with no product, an "ok" for an unknown product and an "ok"
            // for the real one. Only the last turns ads off. The unknown product is still reported
            // as OK.
            string[] answers = { "canceled " + ProductAds, "ok", "ok " + ProductAds + "_unknown", "ok " + ProductAds };
            foreach (string answer in answers)
            {
                // Each callback records the result and whether ads were enabled at that moment.
                store.ProductPurchase(CStoreManager.EProduct.ADS, a_result => seen.Add(a_result + " " + CApplication.AdsEnabledCheck()));
                // SendMessage on the plug-in's object stands in for the store's reply.
                plugIn.SendMessage("ProductPurchased", answer);
            }
            // The second of waiting lets callbacks delivered in later frames be counted too.
            session.Run("wait 1");
            Assert.Equal(new[] { "CANCELED True", "ERROR True", "OK True", "OK False" }, seen);

            // Paid: the play menu says so and no ad comes before a game.
            Assert.True(session.Shows("ui Play/Ads/Disabled/Label \"Premium\""));
            Assert.False(session.Shows("Play/Ads/Enabled"));
            Assert.DoesNotContain("ad: interstitial shown", session.Run("tap Play/Button Play", "wait 1"));
        }
    }

    [Fact]
    public void AnalyticsCallsReachThePlugIn()
    {
        using (Session session = new Session())
        {
            string output = Printed(session, () =>
            {
                CAnalytics.GenderSet("Female");
                CAnalytics.GenderSet("MALE");
                // Three calls but two output lines: "x" prints nothing, while "Female" and "MALE"
                // map to f and m.
                CAnalytics.GenderSet("x");
                CAnalytics.EventTimedLog("T", "K", "V");
                // Without a parameter the plain end call is made. With one, the parameter form is
                // used.
                CAnalytics.EventTimedEnd("T");
                CAnalytics.EventTimedEnd("T", "K", "W");
                CAnalytics.ErrorLog("Id", 7, "message");
            });
            Assert.Equal("analytics: Flurry_setGender f\nanalytics: Flurry_setGender m\n"
                + "analytics: Flurry_logTimedEventWithParameter T K V\nanalytics: Flurry_endTimedEvent T\n"
                + "analytics: Flurry_endTimedEventWithParameter T K W\nanalytics: Flurry_logError Id 7 message\n",
                output);
        }
    }

    [Fact]
    public void MusicFadesAndFollowsTheLevels()
    {
        using (Session session = new Session())
        {
            // The menu music fades in over a second.
            session.Run("wait 0.5");
            // Halfway through a one-second fade towards 0.6, the volume is about 0.3, within
            // 0.25–0.35.
            Assert.InRange(Source("CMusicManager", "Main").volume, 0.25f, 0.35f);
            session.Run("wait 8.5");
            Assert.Equal(0.6f, Source("CMusicManager", "Main").volume, 3);

            // A game fades it out over a second.
            CApplication.TutorialComplete();
            session.Run("tap Main/Top/Buttons/Play", "tap Play/Button Play", "wait 0.5");
            // Half a second into the fade-out from 0.6, the volume is again near 0.3. Once the
            // fade ends, the source is removed.
            Assert.InRange(Source("CMusicManager", "Main").volume, 0.2f, 0.4f);
            session.Run("wait 1.5");
            Assert.Null(Source("CMusicManager", "Main"));

            // Three intro pieces, then the last three in a loop; each waits for the next bar of the one playing.
            CGameManager.Get().ScoreAdd(10000);
            string output = session.Run("wait 1");
            // Trim drops the "\r", and Substring(7) drops "audio: ". For example, "audio:
            // Level02\r" becomes "Level02".
            string[] levels = output.Split('\n').Where(line => line.StartsWith("audio: Level0")).Select(line => line.Trim().Substring(7)).ToArray();
            Assert.Equal(new[] { "Level02", "Level03", "Level04", "Level05", "Level06", "Level04", "Level05", "Level06" }, levels);
            // Level01 keeps playing after the later pieces are queued. Two seconds later it has
            // stopped and Level06 is playing.
            Assert.True(Source("CMusicSequencer", "Level01").isPlaying);
            session.Run("wait 2");
            Assert.False(Source("CMusicSequencer", "Level01").isPlaying);
            Assert.True(Source("CMusicSequencer", "Level06").isPlaying);

            // No more moves: once, not looped.
            Assert.Equal("audio: NoMoreMoves\n", Printed(session, () => CGameManager.Get().SequencePlayNoMoreMoves()));
            // After three seconds neither NoMoreMoves nor the level piece is playing.
            Assert.False(Source("CMusicSequencer", "NoMoreMoves").loop);
            session.Run("wait 3");
            Assert.False(Source("CMusicSequencer", "NoMoreMoves").isPlaying);
            Assert.False(Source("CMusicSequencer", "Level06").isPlaying);

            // Without a fade: the music starts at its volume, and stops at once.
            CGameManager.Get().SequencePlayLevel();
            session.Run("wait 1");
            // The sources are captured once, so the check after Stop looks at the same objects.
            AudioSource[] sequencer = GameObject.Find("CMusicSequencer").transform.GetComponentsInChildren<AudioSource>(true);
            Assert.Contains(sequencer, source => source.isPlaying);
            // A fade of 0 stops at once. For Play, it starts straight at the given 0.6 volume, and
            // Stop removes the source.
            CMusicSequencer.Get().Stop(0f);
            session.Run("wait 0.1");
            Assert.DoesNotContain(sequencer, source => source.isPlaying);
            CMusicManager.Get().Play("Menu/Main", 0.6f, 0f);
            session.Run("wait 0.1");
            Assert.Equal(0.6f, Source("CMusicManager", "Main").volume, 3);
            CMusicManager.Get().Stop(0f);
            session.Run("wait 0.1");
            Assert.Null(Source("CMusicManager", "Main"));
        }
    }
}
