// Chains, bonus blocks, combos, levels, hints and deadlock, played on known grids that the
// game resumes from a saved game, as a person sees them on the player's screen.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    private const string COLORS = "BGYORV";
    private const string TYPES = ".-|#+";
    private static readonly string[] HEX = { "#0C7BC2", "#48C90E", "#FFDA0E", "#FF871F", "#FF2938", "#771AA7" };

    // Blue/orange checkerboard (no two fitting neighbours) with a 6-chain G/Y on top; bottom row R V R V R O B.
    private static readonly string[] GRID_CHAIN = { "GYGYGYB", "OBOBOBO", "BOBOBOB", "OBOBOBO", "BOBOBOB", "OBOBOBO", "RVRVROB" };

    // A normal game on a known grid: the tutorial done, then the grid, score and moves saved as the game
    // saves them (CGameStorage, its integrity kept through CApplication), resumed at the next start.
    // a_rows: top row first, colour letters BGYORV; a_types: the same shape, . - | # + for none, line,
    // column, square, cross.
    private static Session GameOpen(string[] a_rows, string[] a_types = null, int a_score = 0, int a_moves = 15, int a_highscore = 0)
    {
        Session session = new Session();
        CGameStorage.Delete();
        CApplication.TutorialComplete();
        CApplication.HighscoreUpdate(a_highscore);
        for (int col = 0; col < CGrid.COL_COUNT; ++col)
        {
            for (int row = 0; row < CGrid.ROW_COUNT; ++row)
            {
                int line = CGrid.ROW_COUNT - 1 - row;
                CGameStorage.Set("C" + col + row, COLORS.IndexOf(a_rows[line][col]));
                CGameStorage.Set("T" + col + row, a_types == null ? 0 : TYPES.IndexOf(a_types[line][col]));
            }
        }
        CGameStorage.Set("Score", a_score);
        CGameStorage.Set("Move_Count", a_moves);
        CGameStorage.Save();
        CApplication.Save();
        session.Restart();
        session.Run("wait 4");
        Assert.Contains("Ingame_Restored", session.Output());
        return session;
    }

    private static Vector2 World(int a_col, int a_row)
    {
        return new Vector2(a_col - 3, a_row - 4.625f);
    }

    // A swipe through cells given as col,row pairs (0,0 the bottom left).
    private static string Swipe(params int[] a_cells)
    {
        string swipe = "swipe";
        for (int i = 0; i < a_cells.Length; i += 2)
        {
            Vector2 point = World(a_cells[i], a_cells[i + 1]);
            swipe += string.Format(CultureInfo.InvariantCulture, " {0},{1}", point.x, point.y);
        }
        return swipe;
    }

    // One finger through cells, not lifted (a_begin: put down on the first).
    private static void Hold(bool a_begin, params int[] a_cells)
    {
        for (int i = 0; i < a_cells.Length; i += 2)
        {
            Touch touch = new Touch();
            touch.position = Camera.main.WorldToScreenPoint(World(a_cells[i], a_cells[i + 1]));
            touch.phase = a_begin && i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            Input.TouchesSet(new Touch[] { touch });
            EngineHost.Frame();
        }
    }

    private static void Release()
    {
        Input.TouchesSet(new Touch[0]);
        EngineHost.Frame();
    }

    // The colours the palette shows as still allowed, as letters.
    private static string Palette(Session a_session)
    {
        string shown = string.Empty;
        foreach (string line in a_session.Screen("sprite CHudPaletteColor"))
        {
            int color = System.Array.IndexOf(HEX, line.Split(' ')[3].Substring(0, 7));
            shown += color < 0 ? string.Empty : COLORS.Substring(color, 1);
        }
        return new string(shown.OrderBy(letter => COLORS.IndexOf(letter)).ToArray());
    }

    private static string Text(Session a_session, string a_part)
    {
        return a_session.Screen("text CText").Single(line => line.Contains(a_part)).Split('"')[1];
    }

    private static int Score(Session a_session)
    {
        return int.Parse(Text(a_session, "#000000BF"));
    }

    private static int Moves(Session a_session)
    {
        return int.Parse(Text(a_session, "3.04,4.95"));
    }

    // The block shown at a cell: sprite and colour.
    private static string Block(Session a_session, int a_col, int a_row)
    {
        Vector2 point = World(a_col, a_row);
        string position = string.Format(CultureInfo.InvariantCulture, " {0:0.00},{1:0.00}", point.x, point.y);
        string[] parts = a_session.Screen("sprite CBlock").Single(line => line.EndsWith(position)).Split(' ');
        return parts[2] + " " + parts[3].Substring(0, 7);
    }

    private static float X(string a_line)
    {
        return float.Parse(a_line.Split(' ')[4].Split(',')[0], CultureInfo.InvariantCulture);
    }

    // The points shown (digits side by side), with their colour: "15 #FF2938".
    private static List<string> Points(Session a_session)
    {
        List<string> points = new List<string>();
        var digits = a_session.Screen("sprite CSprite PointsBkg").Select(line => line.Split(' ')).Select(parts => new
        {
            Digit = parts[2].Substring(9),
            Color = parts[3].Substring(0, 7),
            X = float.Parse(parts[4].Split(',')[0], CultureInfo.InvariantCulture),
            Y = parts[4].Split(',')[1]
        });
        foreach (var row in digits.GroupBy(digit => digit.Y))
        {
            string number = string.Empty;
            float last = float.NegativeInfinity;
            foreach (var digit in row.OrderBy(digit => digit.X))
            {
                if (digit.X - last > 0.5f && number.Length > 0)
                {
                    points.Add(number);
                    number = string.Empty;
                }
                number = number.Length == 0 ? digit.Digit + " " + digit.Color : number.Insert(number.IndexOf(' '), digit.Digit);
                last = digit.X;
            }
            points.Add(number);
        }
        return points;
    }

    // Runs the game a while in short steps; returns every points figure and message shown meanwhile.
    private static HashSet<string> Watch(Session a_session, float a_seconds)
    {
        HashSet<string> seen = new HashSet<string>();
        for (float time = 0f; time < a_seconds; time += 0.1f)
        {
            a_session.Run("wait 0.1");
            seen.UnionWith(Points(a_session).Select(points => "points " + points));
            seen.UnionWith(a_session.Screen("sprite CMessage").Select(line => "message " + line.Split(' ')[2]));
        }
        return seen;
    }

    // Five fitting blocks explode, score by colour (R 5, V 0), show the points and use a move;
    // four are cancelled.
    [Fact]
    public void ChainOfFiveExplodesScoresAndUsesMove()
    {
        using (Session session = GameOpen(GRID_CHAIN))
        {
            string output = session.Run(Swipe(0, 0, 1, 0, 2, 0, 3, 0));
            Assert.Contains("audio: ChainCancel", output);
            Assert.Equal(15, Moves(session));
            Assert.EndsWith("#FF2938", Block(session, 0, 0));

            output = session.Run(Swipe(0, 0, 1, 0, 2, 0, 3, 0, 4, 0));
            Assert.Contains("audio: ChainOkRed", output);
            HashSet<string> seen = Watch(session, 1.5f);
            Assert.Contains("points 15 #FF2938", seen);
            Assert.Equal(15, Score(session));
            Assert.Equal(14, Moves(session));
            Assert.EndsWith("#FF871F", Block(session, 0, 0));
        }
    }

    // A long chain (7, wider than high) leaves a line block; a column block in it sweeps its column,
    // catching a line block (chain 2), whose row catches a column block (3), whose column catches a square (4).
    [Fact]
    public void LongChainLeavesBonusAndBonusesSweepInChain()
    {
        string[] rows = { "BOBOBOB", "OBOBOBO", "BOBOBOB", "OBOBOBO", "BOBOBOB", "OBOBOBO", "BGBGBGB" };
        string[] types = { ".......", ".....#.", ".......", ".-...|.", ".......", ".......", ".|....." };
        using (Session session = GameOpen(rows, types))
        {
            session.Run(Swipe(0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 0, 6, 0), "wait 0.4");
            Assert.Matches("Block.BonusMinus #0C7BC2", Block(session, 3, 0));
            HashSet<string> seen = Watch(session, 4f);
            // Chain: (4 B + 3 G) x 3 + 10 for the column block; sweeps: 10 x chain count.
            Assert.Subset(seen, new HashSet<string> { "points 49 #0C7BC2", "points 20 #0C7BC2", "points 30 #0C7BC2", "points 40 #0C7BC2", "message Awesome" });
        }
    }

    // A combo's line blocks sweep rows 0 and 1 while the player still holds a chain of eight there:
    // the held blocks are spared, and released, the chain plays.
    [Fact]
    public void BonusSweepSparesTheHeldChain()
    {
        string[] rows = { "BOBOBOG", "OBOBOBG", "BOBOBOO", "OBOBOBR", "BOBOBOO", "VRVRGGR", "RVRVGGO" };
        string[] types = { ".......", ".......", ".......", ".......", ".......", "....-..", "....-.." };
        using (Session session = GameOpen(rows, types))
        {
            session.Run(Swipe(6, 4, 6, 3, 6, 2, 6, 1, 6, 0));
            Hold(true, 0, 0, 1, 0, 2, 0, 3, 0, 3, 1, 2, 1, 1, 1, 0, 1);
            string output = session.Run("wait 3");
            Assert.Equal(8, CGrid.Get().CellsSelectedCount());
            Release();
            output += session.Run("wait 3");
            Assert.DoesNotContain("error:", output);
            Assert.Equal(13, Moves(session));
        }
    }

    // The chain's column falls; its green block joins four greens: they explode by themselves,
    // scoring 5 x 3 x 2 (the first combo after a chain), without using a move.
    [Fact]
    public void FallIntoSameColourGroupExplodesAsCombo()
    {
        string[] rows = { "BOBOYOB", "OBOBGBO", "BOBOROB", "OBOBVBO", "BOBOROB", "OBOBVBO", "GGGGROB" };
        using (Session session = GameOpen(rows))
        {
            session.Run(Swipe(4, 0, 4, 1, 4, 2, 4, 3, 4, 4));
            HashSet<string> seen = Watch(session, 2.5f);
            Assert.Subset(seen, new HashSet<string> { "points 15 #FF2938", "points 30 #48C90E" });
            Assert.Contains("audio: ChainOkGreen", session.Output());
            Assert.Equal(45, Score(session));
            Assert.Equal(14, Moves(session));
        }
    }

    // 390 + 15 passes the first objective (400): level 2, 15 more moves, the level-up sound and the
    // level's music; the trail scrolls and lights level 2; the record (395) is beaten.
    [Fact]
    public void ObjectiveReachedGivesNextLevel()
    {
        using (Session session = GameOpen(GRID_CHAIN, null, 390, 2, 395))
        {
            float x0 = X(session.Screen("sprite CSprite Level2 ").Single());
            Assert.True(session.Shows("\"400\""));
            Assert.False(session.Shows("NEW RECORD"));
            string output = session.Run(Swipe(0, 0, 1, 0, 2, 0, 3, 0, 4, 0), "wait 3");
            Assert.Contains("audio: LevelUp", output);
            Assert.Contains("audio: Level02", output);
            Assert.Equal(405, Score(session));
            Assert.Equal(16, Moves(session));
            Assert.True(session.Shows("NEW RECORD"));
            Assert.False(session.Shows("\"400\""));
            float x = X(session.Screen("sprite CSprite Level2 ").Single());
            Assert.True(x < x0);
            Assert.Contains(session.Screen("sprite CSprite LevelNext #0C7BC2FF"), line => System.Math.Abs(X(line) + 0.01f - x) < 0.02f);
        }
    }

    // Blocks whose colour is none of the six: blinking towards white.
    private static List<string> Blinking(Session a_session)
    {
        return a_session.Screen("sprite CBlock").Where(line => !HEX.Contains(line.Split(' ')[3].Substring(0, 7))).ToList();
    }

    // The game runs a while with no block blinking.
    private static void NoBlink(Session a_session, float a_seconds)
    {
        for (float time = 0f; time < a_seconds; time += 0.5f)
        {
            a_session.Run("wait 0.5");
            Assert.Empty(Blinking(a_session));
        }
    }

    // A grid with no chain (blue/orange checkerboard) is recoloured into a playable one; after
    // 10 s without play the suggested chain blinks.
    [Fact]
    public void DeadlockRecolouredAndHintBlinksAfterTenSeconds()
    {
        string[] rows = { "BOBOBOB", "OBOBOBO", "BOBOBOB", "OBOBOBO", "BOBOBOB", "OBOBOBO", "BOBOBOB" };
        using (Session session = GameOpen(rows))
        {
            session.Run("wait 1");
            Assert.Contains(session.Screen("sprite CBlock"), line => !line.Contains("#0C7BC2") && !line.Contains("#FF871F"));
            Assert.True(CGrid.Get().CellsPlayableMaxLengthGet() >= CGrid.CELLS_LENGTH_MIN);
            Assert.Equal(0, Score(session));
            NoBlink(session, 8.5f);
            session.Run("wait 2.5");
            Assert.True(Blinking(session).Count >= CGrid.CELLS_LENGTH_MIN);
        }
    }

    // RULES ---------------------------------------------------------------------------------------

    // The first block allows itself and its two wheel neighbours (violet: red, violet, blue); each block
    // taken narrows them (blue: violet, blue), so green, blue's other neighbour, is not taken.
    [Fact]
    public void ChainColoursNarrowOnTheWheel()
    {
        string[] rows = { "BOBOBOB", "OBOBOBO", "BOBOBOB", "OBOBOBO", "BOBOBOB", "OBOBOBO", "VBVBVGB" };
        using (Session session = GameOpen(rows))
        {
            Assert.Equal("BGYORV", Palette(session));
            Hold(true, 0, 0);
            session.Run("wait 0.5");
            Assert.Equal("BRV", Palette(session));
            Hold(false, 1, 0);
            session.Run("wait 0.5");
            Assert.Equal("BV", Palette(session));
            Hold(false, 2, 0, 3, 0, 4, 0, 5, 0);
            Assert.Equal("5", Text(session, "-0.28,3.79"));
            Release();
            session.Run("wait 2");
            Assert.DoesNotContain(session.Screen("text CText"), line => line.EndsWith("-0.28,3.79"));
            Assert.Equal(2, Score(session));
            Assert.EndsWith("#48C90E", Block(session, 5, 0));
            Assert.Equal("BGYORV", Palette(session));
        }
    }

    // The bonus a chain leaves by its shape, in its first block's colour, and its score: a column for a
    // long chain higher than wide (by 2+), a square for a long one about as wide as high (here 4 x 3),
    // both x 3; a cross for the grid's longest chain (here 6), x 5.
    [Theory]
    [InlineData("BOBOBYG/OBOBOBY/BOBOBOG/OBOBOBY/BOBOBOG/OBOBOBY/BOBOBOG", new[] { 6, 0, 6, 1, 6, 2, 6, 3, 6, 4, 6, 5, 6, 6 }, "BonusPipe #48C90E", "points 63 #48C90E", "message Nice")]
    [InlineData("BOBOBOB/OBOBOBO/BOBOBOB/OBOBOBO/ROROBOB/OROROBO/ROROBOB", new[] { 0, 0, 1, 0, 2, 0, 3, 0, 3, 1, 2, 1, 2, 2 }, "BonusSquare #FF2938", "points 87 #FF2938", "message Great")]
    [InlineData("GYGYGYB/OBOBOBO/BOBOBOB/OBOBOBO/BOBOBOB/OBOBOBO/RVRVROB", new[] { 0, 6, 1, 6, 2, 6, 3, 6, 4, 6, 5, 6 }, "BonusPlus #48C90E", "points 90 #48C90E", "message Great")]
    public void ChainShapeGivesBonusKind(string a_rows, int[] a_cells, string a_bonus, string a_points, string a_message)
    {
        using (Session session = GameOpen(a_rows.Split('/')))
        {
            session.Run(Swipe(a_cells), "wait 0.4");
            Assert.Single(session.Screen(a_bonus));
            HashSet<string> seen = Watch(session, 3f);
            Assert.Contains(a_points, seen);
            Assert.Contains(a_message, seen);
        }
    }

    // A bonus caught by another's sweep counts one more in the chain: 2 Nice, 3 Great (4 Awesome above).
    [Theory]
    [InlineData(".......", "message Nice")]
    [InlineData(".....|.", "message Great")]
    public void SweptBonusChainCountGivesMessage(string a_row3, string a_message)
    {
        string[] rows = { "BOBOBOB", "OBOBOBO", "BOBOBOB", "OBOBOBO", "BOBOBOB", "OBOBOBO", "BGBGBGB" };
        string[] types = { ".......", ".......", ".......", ".-" + a_row3.Substring(2), ".......", ".......", ".|....." };
        using (Session session = GameOpen(rows, types))
        {
            session.Run(Swipe(0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 0, 6, 0));
            Assert.Contains(a_message, Watch(session, 4f));
        }
    }

    // Each level's objective (past the table's end, 10000 more a level), and the level a score stands at.
    [Fact]
    public void LevelObjectivesAndLevelOfScore()
    {
        CModeMove mode = new CModeMove();
        Assert.Equal(new[] { 0, 400, 1400, 20000, 30000, 40000, 50000 }, new[] { -1, 0, 1, 12, 13, 14, 15 }.Select(level => mode.ScoreObjectiveGet(level)));
        Assert.Equal(new[] { 0, 0, 1, 1, 12, 13, 13 }, new[] { 0, 399, 400, 1399, 19999, 20000, 99999 }.Select(CModeMove.ScoreLevelGet));
    }

    // The hint is the chain nearest in length to 5 + (longest - 5) / 2 (the bottom 5, not the top 6),
    // 10 s after the grid rests; a chain played starts the wait again.
    [Fact]
    public void HintShowsMiddleChainTenSecondsAfterRest()
    {
        using (Session session = GameOpen(GRID_CHAIN))
        {
            NoBlink(session, 8.5f);
            session.Run("wait 1.5");
            Assert.Equal(5, Blinking(session).Count(line => line.EndsWith("-4.63") && X(line) <= 1f));
            Assert.Equal(5, Blinking(session).Count);
            session.Run(Swipe(0, 6, 1, 6, 2, 6, 3, 6, 4, 6, 5, 6), "wait 1");
            NoBlink(session, 8f);
            session.Run("wait 3");
            Assert.NotEmpty(Blinking(session));
        }
    }
}
