// Settings and highscore kept between runs, and the integrity checks of the kept files.
using System.IO;
using Xunit;

public class StorageTests
{
    [Fact]
    public void SettingsAndHighscoreKeptBetweenRuns()
    {
        using (Session session = new Session())
        {
            CApplication.TutorialComplete();
            session.Run("wait 9", "drag Main/Scroll/View 300", "wait 2", "tap Main/Scroll/View/Settings/Icon", "wait 1",
                    "tap Default/Background/Settings/Items/Music/Off", "tap Default/Background/Settings/Items/Language/Button");
            CApplication.HighscoreUpdate(1234);

            session.Restart();
            string started = session.Run("wait 9", "tap Main/Top/Buttons/Play", "wait 2");
            Assert.DoesNotContain("audio: Main", started);
            Assert.True(session.Shows("ui Play/Button Play/Label \"Jouer\""));
            Assert.True(session.Shows("ui Play/Highscore/Level/Score \"1234\""));
        }
    }

    // A file changed by hand (or an integrity file gone) is ignored: the saved game is dropped (the
    // main menu opens), and the settings go back to their defaults unless only the saved game was touched.
    [Theory]
    [InlineData("game.json", "100", "900", true)]
    [InlineData("storage.json", "1234", "9234", false)]
    [InlineData("storage.dat", null, null, false)]
    public void TamperedFileIgnored(string a_file, string a_from, string a_to, bool a_settingsKept)
    {
        using (Session session = new Session())
        {
            CApplication.TutorialComplete();
            CApplication.SettingsMusicSet(0);
            CApplication.HighscoreUpdate(1234);
            CGameStorage.Set("Score", 100);
            CGameStorage.Save();
            session.Player.Quit();
            string path = Path.Combine(session.DataPath, a_file);
            if (a_from == null)
            {
                File.Delete(path);
            }
            else
            {
                File.WriteAllText(path, File.ReadAllText(path).Replace(a_from, a_to));
            }

            session.Start();
            string started = session.Run("wait 9");
            Assert.DoesNotContain("Ingame_Restored", started);
            Assert.True(session.Shows("ui Main/Top/Buttons/Play"));
            Assert.False(File.Exists(Path.Combine(session.DataPath, "game.json")));
            Assert.Equal(!a_settingsKept, started.Contains("audio: Main"));
            Assert.Equal(a_settingsKept ? 1234 : 0, CApplication.HighscoreGet());
        }
    }
}
