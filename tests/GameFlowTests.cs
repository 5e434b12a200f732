// The end, quit and help in game, the tutorial, the saved game, and the rules of moves,
// the end and the single continue.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class GameFlowTests
{
    // The bottom row of the saved grid below: blue, green, blue, green, blue.
    private const string CHAIN = "swipe -3,-4.625 -2,-4.625 -1,-4.625 0,-4.625 1,-4.625";

    [Fact]
    public void EndOutOfMovesThenOneContinueThenEndPopupToPlayMenu()
    {
        // One move left, score 0 and the continue still allowed; swiping the chain spends the last
        // move.
        using (Session session = GameResumed(1, 0, 1))
        {
            Assert.Contains("audio: NoMoreMoves", session.Run(CHAIN, "wait 5"));
            Assert.True(session.Shows("sprite CMessage NoMoreMoves"));
            List<string> blocks = session.Screen("sprite CBlock");
            Assert.Equal(49, blocks.Count);
            // The pattern matches a colour whose three channels are equal, that is a grey block:
            // at the end all 49 blocks are greyed.
            Assert.All(blocks, block => Assert.Matches("#(..)\\1\\1FF ", block));

            session.Run("wait 5");
            // The continue popup offers no close button, so the player must choose.
            Assert.False(session.Shows("Ingame/Background/Button Close"));
            // The single continue gives 3 moves and brings the blocks back into colour.
            session.Run("tap Ingame/Background/IngameContinue/Background/Continue", "wait 3");
            Assert.Equal("3", MovesShown(session));
            Assert.DoesNotContain(session.Screen("sprite CBlock"), block => Regex.IsMatch(block, "#(..)\\1\\1FF "));

            // Three MoveNotify calls spend the continue's moves without swiping; with the continue
            // used up, the end popup comes with no second offer.
            for (int i = 0; i < 3; i++)
            {
                CGameManager.Get().MoveNotify();
            }
            session.Run("wait 9");
            Assert.False(session.Shows("IngameContinue"));
            Assert.True(session.Shows("ui Ingame/Background/IngameEnd/Background/Description \"No more moves!\""));

            // The final score read off the HUD must show as the play menu's highscore after Quit.
            string score = ScoreShown(session);
            Assert.NotEqual("0", score);
            session.Run("tap Ingame/Background/IngameEnd/Quit", "wait 3");
            Assert.True(session.Shows("ui Play/Highscore/Level/Score \"" + score + "\""));
        }
    }

    [Fact]
    public void QuitAndHelpInGamePauseTheGame()
    {
        using (Session session = new Session())
        {
            CApplication.TutorialComplete();
            session.Run("wait 9", "tap Main/Top/Buttons/Play", "wait 2", "tap Play/Button Play", "wait 4");

            // The quit and help icons are game sprites rather than UI, so they are touched at the
            // world position read from their screen line.
            session.Run("touch " + WorldPositionGet(session, "sprite CSprite QuitIcon"), "wait 1");
            Assert.True(session.Shows("ui Ingame/Background/IngameQuit/Yes"));
            Assert.False(session.Shows("QuitIcon"));
            session.Run("tap Ingame/Background/IngameQuit/No", "wait 1");
            Assert.False(session.Shows("IngameQuit"));

            session.Run("touch " + WorldPositionGet(session, "sprite CSprite Help"), "wait 1");
            Assert.True(session.Shows("ui Default/Background/Help/Title/Label \"Help\""));
            // Help draws its own background, and a chain swiped under it selects no block, so the
            // game is paused while help is open.
            Assert.Contains("sprite CHudHelp HelpBkg #CFCFCFFF", session.Screen("HelpBkg")[0]);
            Assert.DoesNotContain("BlockSelect", session.Run(CHAIN, "wait 1"));
            // Back closes help; a second back opens the quit popup, whose Yes returns to the play
            // menu.
            session.Run("back", "wait 1");
            Assert.False(session.Shows("ui Default"));

            session.Run("back", "wait 1", "tap Ingame/Background/IngameQuit/Yes", "wait 3");
            Assert.True(session.Shows("ui Play/Button Play"));
        }
    }

    [Fact]
    public void TutorialFirstGameOnMaskedGridNeverComesBack()
    {
        using (Session session = new Session())
        {
            // Without TutorialComplete the first Play opens the tutorial's three help pages
            // instead of the play menu.
            session.Run("wait 9", "tap Main/Top/Buttons/Play", "wait 3");
            Assert.True(session.Shows("ui Default/Background/Help/Title/Label \"Tutorial\""));
            Assert.True(session.Shows("ui Default/Background/Help/Pages/Label \"[48C90E]1[0C7BC2]/3\""));
            session.Run("tap Default/Background/Help/Pages/Next", "tap Default/Background/Help/Pages/Next",
                    "tap Default/Background/Help/Tutorial/Ok", "wait 3");
            // The tutorial mask leaves only 5 of the 49 blocks in colour.
            Assert.Equal(5, BlocksLitGet(session).Count);
            Assert.Equal(49, session.Screen("sprite CBlock").Count);

            string played = string.Empty;
            // Up to six rounds: each swipes a lit five-block chain if one is found, until
            // analytics reports the tutorial complete; the cap ends the loop when no chain turns
            // up.
            for (int step = 0; step < 6 && !played.Contains("Tutorial_Complete"); step++)
            {
                played += session.Run(ChainFind(session), "wait 8");
            }
            Assert.Contains("analytics: Flurry_logEvent Tutorial_Complete", played);

            // After a relaunch Play goes to the play menu, the tutorial is not opened, and all 49
            // blocks are lit.
            session.Restart();
            session.Run("wait 9", "tap Main/Top/Buttons/Play", "wait 2");
            Assert.True(session.Shows("ui Play/Button Play"));
            Assert.DoesNotContain("Tutorial_Open", session.Run("tap Play/Button Play", "wait 4"));
            Assert.Equal(49, BlocksLitGet(session).Count);
        }
    }

    [Fact]
    public void SavedGameResumedAfterLeavingWithGridScoreMovesAndContinueRight()
    {
        // Five moves and score 100; one chain leaves 4 moves and a higher score.
        using (Session session = GameResumed(5, 100, 0))
        {
            session.Run(CHAIN, "wait 5");
            List<string> grid = GridGet(session);
            string moves = MovesShown(session);
            string score = ScoreShown(session);
            Assert.Equal("4", moves);
            Assert.NotEqual("100", score);

            // The pause comes before Restart, and the relaunch must log Ingame_Restored and show
            // the same grid, moves and score.
            session.Run("pause");
            session.Restart();
            Assert.Contains("Ingame_Restored", session.Run("wait 9"));
            Assert.Equal(grid, GridGet(session));
            Assert.Equal(moves, MovesShown(session));
            Assert.Equal(score, ScoreShown(session));

            // Spending the four remaining moves ends the restored game.
            for (int i = 0; i < 4; i++)
            {
                CGameManager.Get().MoveNotify();
            }
            session.Run("wait 9");
            Assert.True(session.Shows("ui Ingame/Background/IngameEnd"));
        }
    }

    // Moves never go below 0; a continue is taken only at the end, once, for 3 moves; points after
    // the end and a lower score than the highscore count for nothing; a game over is not saved.
    [Fact]
    public void MovesEndAndSingleContinue()
    {
        using (Session session = GameResumed(2, 500, 1))
        {
            // A highscore of 1000 above the game's 500 makes it visible later that neither the
            // score nor the highscore changes.
            CApplication.HighscoreUpdate(1000);
            AMode mode = CGameManager.Get().ModeGet();
            // Continue before the end is refused: the moves stay at 2.
            CGameManager.Get().Continue();
            Assert.Equal(2, mode.MoveCountGet());
            // Four notifications from 2 moves stop at 0, not -2.
            for (int i = 0; i < 4; i++)
            {
                CGameManager.Get().MoveNotify();
            }
            Assert.Equal(0, mode.MoveCountGet());

            session.Run("wait 2");
            Assert.True(mode.OverIs());
            // Points added once the game is over are ignored: the score stays 500 and the
            // highscore 1000.
            mode.ScoreAdd(50);
            Assert.Equal(500, mode.ScoreGet());
            Assert.Equal(1000, CApplication.HighscoreGet());

            session.Run("wait 4");
            Assert.True(session.Shows("ui Ingame/Background/IngameContinue"));
            session.Run("pause");
            // A pause while the game is over writes no game.json to the session's data folder.
            Assert.False(File.Exists(Path.Combine(session.DataPath, "game.json")));
            session.Run("resume", "tap Ingame/Background/IngameContinue/Background/Continue");
            // The continue is taken by the tap and Continue is then called again; the moves are 3,
            // not 6, because only one continue is allowed.
            CGameManager.Get().Continue();
            Assert.Equal(3, mode.MoveCountGet());
            Assert.False(mode.OverIs());

            session.Run("pause");
            session.Restart();
            session.Run("wait 9");
            // After the relaunch the saved game has 3 moves and Continue_Allowed 0, so a resumed
            // game cannot continue again.
            Assert.Equal("3", MovesShown(session));
            Assert.Equal(0, CGameStorage.Get("Continue_Allowed", 1));
        }
    }

    // HELPERS ---------------------------------------------------------
    // A saved game as the game writes one (integrity kept in the settings), then a second launch
    // that resumes it: blue and orange checks, with a blue-green chain of five on the bottom row.
    private static Session GameResumed(int a_moves, int a_score, int a_continueAllowed)
    {
        Session session = new Session();
        CApplication.TutorialComplete();
        // Every cell gets a colour under "C" plus column and row, and 0 under "T" plus column and
        // row; for example, column 3 row 0 uses "C30" and "T30".
        for (int col = 0; col < CGrid.COL_COUNT; col++)
        {
            for (int row = 0; row < CGrid.ROW_COUNT; row++)
            {
                // Row 0, columns 0 to 4 get col % 2, which is 0, 1, 0, 1, 0; elsewhere the parity
                // of col + row picks the check colour, e.g. (1,1) gives blue and (2,1) orange.
                int color = row == 0 && col < 5 ? col % 2 : ((col + row) % 2 == 0 ? CBlock.COLOR_BLUE : CBlock.COLOR_ORANGE);
                CGameStorage.Set("C" + col + row, color);
                CGameStorage.Set("T" + col + row, 0);
            }
        }
        CGameStorage.Set("Move_Count", a_moves);
        CGameStorage.Set("Score", a_score);
        CGameStorage.Set("Continue_Allowed", a_continueAllowed);
        // The settings are saved before Restart so the second launch finds the game to resume.
        CGameStorage.Save();
        session.Restart();
        session.Run("wait 9");
        return session;
    }

    private static string MovesShown(Session a_session)
    {
        return TextGet(a_session, "MoveBkg");
    }

    private static string ScoreShown(Session a_session)
    {
        return TextGet(a_session, "ArrowScore");
    }

    // The text drawn just after the named sprite (the HUD draws its number over its background).
    private static string TextGet(Session a_session, string a_sprite)
    {
        List<string> lines = a_session.Screen(null);
        int index = lines.FindIndex(line => line.Contains(" " + a_sprite + " "));
        return Regex.Match(lines[index + 1], "^text CText \"([^\"]*)\"").Groups[1].Value;
    }

    private static string WorldPositionGet(Session a_session, string a_line)
    {
        string line = a_session.Screen(a_line)[0];
        // The position is the last space-separated field of the sprite's screen line, passed on as
        // is to a touch command.
        return line.Substring(line.LastIndexOf(' ') + 1);
    }

    // Block colours by cell, sorted.
    private static List<string> GridGet(Session a_session)
    {
        List<string> cells = new List<string>();
        foreach (string line in a_session.Screen("sprite CBlock"))
        {
            // Each entry keeps the line from '#', colour with position, so sorting compares grids
            // cell by cell whatever the draw order.
            cells.Add(line.Substring(line.IndexOf('#')));
        }
        cells.Sort(StringComparer.Ordinal);
        return cells;
    }

    // Blocks shown in colour (not greyed by the tutorial mask or the end): cell -> colour index.
    private static Dictionary<(int, int), int> BlocksLitGet(Session a_session)
    {
        UnityEngine.Color32[] colors = { DColor.BLUE, DColor.GREEN, DColor.YELLOW, DColor.ORANGE, DColor.RED, DColor.VIOLET };
        Dictionary<(int, int), int> lit = new Dictionary<(int, int), int>();
        foreach (string line in a_session.Screen("sprite CBlock"))
        {
            // Groups 1 to 3 are the red, green and blue hex pairs, and groups 4 and 5 are the x
            // and y at the end of the line.
            Match match = Regex.Match(line, "#(..)(..)(..)FF (\\S+),(\\S+)$");
            int[] rgb = new int[3];
            for (int i = 0; i < 3; i++)
            {
                rgb[i] = int.Parse(match.Groups[i + 1].Value, NumberStyles.HexNumber);
            }
            // Equal channels mean grey, a block masked by the tutorial or greyed at the end, so it
            // is skipped.
            if (rgb[0] == rgb[1] && rgb[1] == rgb[2])
            {
                continue;
            }
            // The nearest palette entry by summed channel difference gives the colour index; the
            // strict comparison keeps the earlier entry on a tie.
            int nearest = 0;
            for (int c = 1; c < colors.Length; c++)
            {
                if (Distance(colors[c], rgb) < Distance(colors[nearest], rgb))
                {
                    nearest = c;
                }
            }
            float x = float.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture);
            float y = float.Parse(match.Groups[5].Value, CultureInfo.InvariantCulture);
            // World to cell: x + 3 gives the column and y + 4.625 the row, so CHAIN's first point
            // (-3, -4.625) becomes cell (0, 0).
            lit[((int)Math.Round(x) + 3, (int)Math.Round(y + 4.625f))] = nearest;
        }
        return lit;
    }

    private static int Distance(UnityEngine.Color32 a_color, int[] a_rgb)
    {
        return Math.Abs(a_color.r - a_rgb[0]) + Math.Abs(a_color.g - a_rgb[1]) + Math.Abs(a_color.b - a_rgb[2]);
    }

    // A swipe through five lit adjacent blocks of one colour and the next on the wheel.
    private static string ChainFind(Session a_session)
    {
        Dictionary<(int, int), int> lit = BlocksLitGet(a_session);
        // Base colours 0 to 5 are tried in order, with each lit cell as a start; the first path
        // found goes back to world coordinates by the inverse of BlocksLitGet's mapping.
        for (int color = 0; color < 6; color++)
        {
            foreach ((int, int) start in lit.Keys)
            {
                List<(int, int)> path = PathFind(lit, new List<(int, int)> { start }, color);
                if (path != null)
                {
                    string swipe = "swipe";
                    foreach ((int col, int row) in path)
                    {
                        swipe += string.Format(CultureInfo.InvariantCulture, " {0},{1}", col - 3, row - 4.625f);
                    }
                    return swipe;
                }
            }
        }
        // With no chain found, a one-second wait keeps the caller's loop going.
        return "wait 1";
    }

    private static List<(int, int)> PathFind(Dictionary<(int, int), int> a_lit, List<(int, int)> a_path, int a_color)
    {
        (int col, int row) last = a_path[a_path.Count - 1];
        // The cell fits if its colour is the base or the next on the wheel, i.e. (lit - base + 6)
        // % 6 is 0 or 1; base 5 with colour 0 gives (0 - 5 + 6) % 6 = 1, so it fits.
        if ((a_lit[last] - a_color + 6) % 6 > 1)
        {
            return null;
        }
        // Five cells that all fit make a full chain.
        if (a_path.Count == 5)
        {
            return a_path;
        }
        // Depth-first over the right, left, up and down neighbours; cells already in the path are
        // skipped, and each branch gets its own copy of the path, so backtracking needs no undo.
        foreach ((int, int) next in new[] { (last.col + 1, last.row), (last.col - 1, last.row), (last.col, last.row + 1), (last.col, last.row - 1) })
        {
            if (a_lit.ContainsKey(next) && !a_path.Contains(next))
            {
                List<(int, int)> path = PathFind(a_lit, new List<(int, int)>(a_path) { next }, a_color);
                if (path != null)
                {
                    return path;
                }
            }
        }
        return null;
    }
}
