/*
 * Keeps the running state of a game mode: score, level, a move meter, an objective and an over
 * flag. Initialize restores the score from CGameStorage and derives the level from it through
 * CModeMove.ScoreLevelGet. StorageSerialize writes the score and move count back. MeterSet builds
 * the move HUD, MoveNotify spends moves, and MeterEndedIs reports when none remain. Objectives
 * compare the score against ScoreObjectiveGet, which returns zero unless a subclass overrides it.
 */
using UnityEngine;

public class AMode
{
    public enum EClass
    {
        NONE    = -1,
        MOVE    = 0,
        COUNT   = 1
    }

    public enum EMeter
    {
        MOVE = 0
    }

    public enum EObjective
    {
        SCORE = 0
    }

    /// <summary>
    /// Moves Continue adds to whatever remains.
    /// </summary>
    private const int CONTINUE_MOVE_ADD = 3;

    private const string KEY_SCORE = "Score";
    protected const string KEY_MOVE_COUNT = "Move_Count";

    protected CGameManager m_game = null;

    protected EMeter m_meter = EMeter.MOVE;

    protected EObjective m_objective = EObjective.SCORE;

    protected bool m_overIs = false;

    protected int m_moveCount = 0;

    protected int m_score = 0;
    protected int m_level = 0;

    private AActor m_hudMeter = null;

    public AMode() {}

    public virtual void Initialize()
    {
        // The over flag and move count are reset, but the score carries over from storage (0 when
        // absent), so the level starts at whatever that score maps to.
        m_game = TManagerSingleton<CGameManager>.Get();

        m_overIs = false;

        m_score = CGameStorage.Get(KEY_SCORE, 0);
        m_moveCount = 0;
        m_level = CModeMove.ScoreLevelGet(m_score);
    }

    public void StorageSerialize()
    {
        CGameStorage.Set(KEY_SCORE, m_score);
        CGameStorage.Set(KEY_MOVE_COUNT, m_moveCount);
    }

    protected void MeterSet(EMeter a_meter, float a_value)
    {
        m_meter = a_meter;

        switch (m_meter)
        {
            case EMeter.MOVE:
            {
                // The float value is truncated toward zero, so 4.9 gives 4 moves.
                m_moveCount = (int)a_value;

                float height = CCamera.HeightHalfGet();
                float heightMin = CCamera.HeightHalfMinGet();
                // This is the midpoint between the minimum and current half heights. With 6 and 5
                // it is 5.5, and the HUD sits just below it, right of the screen edge.
                float heightBottomMax = heightMin + (height - heightMin) * 0.5f;

                CHudMove cHudMove = AManager.Instantiate<CHudMove>(
                        m_game.m_spritePrefab,
                        m_game.TransformGet(),
                        Vector3.up * (heightBottomMax - 0.4631f) + CCamera.ScreenRightGet() + Vector3.right * 0.54f);
                    cHudMove.Initialize(this);
                    m_hudMeter = cHudMove;
            }
            break;
        }
    }

    public bool MeterEndedIs()
    {
        switch (m_meter)
        {
            case EMeter.MOVE:
            {
                // MoveNotify clamps at zero, so this is true once the last move is spent.
                if (m_moveCount <= 0)
                    return true;
            }
            break;
        }

        return false;
    }

    protected void ObjectiveSet(EObjective a_objective)
    {
        m_objective = a_objective;
    }

    public bool ObjectiveReachedAre()
    {
        switch (m_objective)
        {
            case EObjective.SCORE:
            {
                // The base ScoreObjectiveGet returns 0, so without an override any non-negative
                // score counts as reached.
                if (m_score >= ScoreObjectiveGet())
                    return true;
            }
            break;
        }

        return false;
    }

    public virtual void Update()
    {}

    public virtual void HudUpdate()
    {
        if (m_hudMeter != null)
            m_hudMeter.ExplicitUpdate();
    }

    public void MoveNotify()
    {
        switch (m_meter)
        {
            case EMeter.MOVE:
            {
                m_moveCount--;
                // Moves made after the meter runs out leave the count at zero rather than
                // negative.
                m_moveCount = Mathf.Max(m_moveCount, 0);
            }
            break;
        }
    }

    public int MoveCountGet()
    {
        return m_moveCount;
    }

    public int ScoreGet()
    {
        return m_score;
    }

    public void ScoreAdd(int a_points)
    { 
        // Points earned while the mode is over are dropped.
        if (OverIs())
            return;

        m_score += a_points;
    }

    public virtual int ScoreObjectiveGet()
    {
        return 0;
    }

    public virtual int ScoreObjectiveGet(int a_level)
    {
        return 0;
    }

    public virtual int ScoreObjectiveCaptionGet(int a_level)
    {
        return 0;
    }

    public int LevelGet()
    {
        return m_level;
    }

    public virtual int LevelCountGet()
    {
        return 0;
    }

    protected void LevelNext()
    {
        if (OverIs())
            return;

        m_level++;

        AActor.SoundPlay("LevelUp", DVolume.MEDIUM);

        m_game.SequencePlayLevel();

        // Logs the 1-based level, so after m_level becomes 2 the value sent is "3".
        CAnalytics.EventLog("Ingame_Level", "Level", string.Empty + (m_level + 1));
    }

    public bool OverIs()
    {
        return m_overIs;
    }

    public void Continue()
    {
        // Clearing the over flag lets ScoreAdd and LevelNext take effect again.
        m_moveCount += CONTINUE_MOVE_ADD;
        m_overIs = false;
    }
}
