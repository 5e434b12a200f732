/*
 * Move-limited game mode with score levels. The move meter starts from the stored count or 15, and
 * each time the score objective is reached, 15 more moves are added and the next level starts. The
 * game ends once the moves run out and the grid's rest check passes; the grid is then terminated.
 * Static helpers map a score to a level index and a level to its color, both kept within 0 to 13.
 */
using UnityEngine;

public class CModeMove : AMode
{
    private const int LEVEL_MOVE_ADD = 15;
    private const int LEVELS_COUNT = 14;

    /// <summary>
    /// Thirteen thresholds for LEVELS_COUNT 14 levels. Level 13 takes its objective from the
    /// formula in ScoreObjectiveCaptionGet.
    /// </summary>
    private static readonly int[] LEVELS_OBJECTIVES = new int[] { 400, 1400, 2600, 3900, 5300, 6800, 8300, 9900, 11500, 13200, 14900, 16600, 20000 };
    private static readonly Color[] LEVELS_COLORS = new Color[]
    {
        DColor.VIOLET,          //  0 - 400
        DColor.BLUE,            //  1 - 1400
        DColor.GREEN,           //  2 - 2600
        DColor.YELLOW,          //  3 - 3900
        DColor.ORANGE,          //  4 - 5300
        DColor.RED,             //  5 - 6800
        new Color32(166, 35, 209, 255),  //  6 - 8300
        new Color32(64, 154, 216, 255),  //  7 - 9900
        new Color32(34, 181, 115, 255),  //  8 - 11500
        new Color32(255, 199, 50, 255),  //  9 - 13200
        new Color32(255, 148, 91, 255),  // 10 - 14900
        new Color32(227, 0, 122, 255),   // 11 - 16600
        new Color32(138, 0, 255, 255),   // 12 - 20000
        new Color32(0, 0, 0, 255)    // 13 - ?
    };

    public override void Initialize()
    {
        base.Initialize();

        int moveCount = CGameStorage.Get(KEY_MOVE_COUNT, LEVEL_MOVE_ADD);
        MeterSet(EMeter.MOVE, moveCount);

        ObjectiveSet(EObjective.SCORE);
    }

    public override void Update()
    {
        if (OverIs())
        {
            return;
        }

        if (ObjectiveReachedAre())
        {
            // Moves are added before LevelNext runs.
            m_moveCount += LEVEL_MOVE_ADD;
            LevelNext();
        }

        if (MeterEndedIs())
        {
            CGrid grid = CGrid.Get();
            // Until the rest check passes, the game is not over, and the check repeats on the next
            // Update.
            if (grid.RestCheck() == true)
            {
                m_overIs = true;

                grid.Terminate();
            }
        }
    }

    public override int ScoreObjectiveGet()
    {
        return ScoreObjectiveGet(m_level);
    }

    public override int ScoreObjectiveGet(int a_level)
    {
        return ScoreObjectiveCaptionGet(a_level);
    }

    public override int ScoreObjectiveCaptionGet(int a_level)
    {
        if (a_level < 0)
        {
            return 0;
        }

        if (a_level < LEVELS_OBJECTIVES.Length)
        {
            return LEVELS_OBJECTIVES[a_level];
        }

        // Past the table, each level adds 10000 to the last threshold: level 13 gives 30000 and
        // level 14 gives 40000.
        return LEVELS_OBJECTIVES[LEVELS_OBJECTIVES.Length - 1] + 10000 * (a_level - LEVELS_OBJECTIVES.Length + 1);
    }

    public static int ScoreLevelGet(int a_score)
    {
        for (int levelIdx = 0, lenght = LEVELS_OBJECTIVES.Length; levelIdx < lenght; ++levelIdx)
        {   
            // Returns the first level whose threshold exceeds the score. A score of 1500 gives
            // level 2 (below 2600), and 20000 or more gives 13.
            if (a_score < LEVELS_OBJECTIVES[levelIdx])
            {
                return levelIdx;
            }
        }

        return LEVELS_COUNT - 1;
    }

    public override int LevelCountGet()
    {
        return LEVELS_COUNT;
    }

    public static Color LevelColorGet(int a_level)
    {
        // Out-of-range levels are clamped: -1 gets the violet entry 0, and 20 gets entry 13.
        int levelClamped = Mathf.Clamp(a_level, 0, LEVELS_COUNT - 1);
        return LEVELS_COLORS[levelClamped];
    }
}
