using UnityEngine;

public class CHudLevels : AHud
{
    #region ATTRIBUTES
    private const float OFFSET = 0.70000005f;

    private const float SCORE_SCROLL_TARGET_X = -0.85F;

    private const float LEVEL_SPACING = 4.65f;

    private const float SCROLL_SPEED_MAX = 3.0f;

    //  Reference(s).
    private CGameManager m_game;
    private static Sprite s_spriteLevel;
    private static Sprite s_spriteTrail;
    private CSprite m_background;  //  GUI parent.
    private CHudScrollable m_hudScroll;  //  Level references parent.
    private CSprite m_trailStart;
    private CHudLevelScore m_hudScore;
    private CHudLevel[] m_hudLevels;
    private int m_scrollLevel;
    private CSprite m_userRecord;
    #endregion

    #region PROPERTIES
    private Vector3 m_hudScrollPosition = Vector3.zero;
    #endregion

    #region CONSTRUCTORS
    public CHudLevels()
    { }
    #endregion

    #region EVENTS
    private static Sprite s_spriteLevelBackground = null;

    protected override void Awake()
    {
        base.Awake();

        //  Get references.
        m_game = TManagerSingleton<CGameManager>.Get();

        //  Texture atlas.
        CAtlas l_atlas = m_game.AtlasGet();

        //  Initialize visual parameter(s).
        s_spriteLevelBackground = l_atlas.SpriteFind("LevelNextBkg");
        s_spriteLevel = l_atlas.SpriteFind("LevelNext");
        s_spriteTrail = l_atlas.SpriteFind("LevelTrailNext");

        Vector3 l_backgroundPosition = m_transform.position;
        l_backgroundPosition.y += 0.02f;

        m_background = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, this.m_transform, l_backgroundPosition);
        m_background.SpriteSet(l_atlas, "LevelBkg");
        m_background.OrderSet((int)DSprite.EOrder.HUD);

        m_hudScrollPosition = m_transform.position;
        m_hudScrollPosition.x = SCORE_SCROLL_TARGET_X;

        m_hudScroll = AManager.Instantiate<CHudScrollable>(m_game.m_objectPrefab, m_transform, m_hudScrollPosition);

        Vector3 l_trailStartPosition = m_hudScrollPosition;
        l_trailStartPosition.x -= 0.058f;
        l_trailStartPosition.y += 0.01f;
        m_trailStart = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_hudScroll.transform, l_trailStartPosition);
        m_trailStart.SpriteSet(l_atlas, "LevelTrailStart");
        m_trailStart.OrderSet(1002);

        Vector3 l_scorePosition = m_hudScrollPosition;
        l_scorePosition.y -= 0.03f;

        m_hudScore = AManager.Instantiate<CHudLevelScore>(m_game.m_spritePrefab, m_transform, l_scorePosition);

        //  Instantiate levels.
        AMode l_mode = m_game.ModeGet();
        int l_levelCount = l_mode.LevelCountGet();

        m_hudLevels = new CHudLevel[l_levelCount];

        for (int i = 0; i < l_levelCount; i++)
        {
            m_hudLevels[i] = AManager.Instantiate<CHudLevel>(m_game.m_spritePrefab, m_transform, Vector3.zero);
        }

        //  Record, if any.
        int l_highscore = CApplication.HighscoreGet();

        if (l_highscore > 0)
        {
            Vector3 l_userRecordPosition = m_hudScrollPosition;
            l_userRecordPosition.x += ScrollXGet(l_highscore);
            l_userRecordPosition.y += 0.02f;

            m_userRecord = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_hudScroll.transform, l_userRecordPosition);
            m_userRecord.SpriteSet(l_atlas, "Friend");
            m_userRecord.OrderSet(1002);
            m_userRecord.ColorSet(DColor.RED);
            m_userRecord.AlphaSet(0.5f);
        }
    }

    protected void Start()
    {
        //  Get references.
        AMode l_mode = m_game.ModeGet();

        int l_score = l_mode.ScoreGet();
        m_scrollLevel = l_mode.LevelGet();
        int l_levelCount = l_mode.LevelCountGet();

        //  Set positions and parents.
        Vector3 l_positionNext = m_hudScroll.PositionGet();

        for (int i = 0; i < l_levelCount; i++)
        {
            CHudLevel l_hudLevel = m_hudLevels[i];
            l_hudLevel.ParentSet(m_hudScroll.transform);
            l_hudLevel.transform.position = l_positionNext;
            l_hudLevel.Initialize(i,
                                   s_spriteLevelBackground,
                                   s_spriteLevel,
                                   s_spriteTrail);

            l_positionNext.x += LEVEL_SPACING;

            //  If the level node has already been reached, extend the trail.
            if (i < m_scrollLevel)
            {
                l_hudLevel.TrailResize(LEVEL_SPACING);
            }

            //  If the level node has been reached, hide the trail objective text. 
            if (i <= m_scrollLevel)
            {
                l_hudLevel.ObjectiveDeactivate();
                l_hudLevel.LevelColor(1.0f);
            }
        }

        m_hudScore.BrushColorSet(CModeMove.LevelColorGet(m_scrollLevel + 1));

        //  Offset in case the current score is 0.
        l_positionNext = m_hudScroll.PositionGet();
        if (l_score == 0)
        {
            l_positionNext.x -= OFFSET;
        }
        else
        {
            l_positionNext.x = SCORE_SCROLL_TARGET_X;
        }
        m_hudScore.transform.position = l_positionNext;

        //  Move the back scrollable independently through scripting.
        l_positionNext = m_hudScroll.PositionGet();

        l_positionNext.x -= ScrollXGet(l_score);

        m_hudScroll.transform.position = l_positionNext;

        //  Move the level objects to match the new position.
        for (int i = 0; i < l_levelCount; i++)
        {
            CHudLevel l_hudLevel = m_hudLevels[i];

            //  Extend the trail of calcified levels.
            if (i < m_scrollLevel)
            {
                l_hudLevel.TrailResize(LEVEL_SPACING);
            }
            else if (i == m_scrollLevel)
            {
                //  There's a chance that we're within the 0.7 offset or 0.8 space difference.
                //  Extend the first trail from the start logo only if that's the case.
                float l_trailLength = m_hudScore.PositionGet().x
                    - l_hudLevel.PositionGet().x;

                l_trailLength = Mathf.Max(0, l_trailLength);

                l_hudLevel.TrailResize(l_trailLength);
            }
            else
            {
                l_hudLevel.TrailResize(0);
            }


            //  If the level node has been reached(initial empty levels are rendered complete).
            if (i <= m_scrollLevel)
            {
                l_hudLevel.ObjectiveDeactivate();
                l_hudLevel.LevelColor(1.0f);
            }
        }
    }

    //  We have to inherit from an updated MonoBehaviour since we want updates
    //  even if the rest of this HUD is diactivated.
    public override void ExplicitUpdate()
    {
        AMode l_mode = m_game.ModeGet();

        int l_levelNext = l_mode.LevelGet();
        int l_levelCount = l_mode.LevelCountGet();
        float l_scoreNext = l_mode.ScoreGet();

        //  Calculate how much the score parent has to move in total.
        float l_scrollXLevelNext = LEVEL_SPACING * l_levelNext;
        float l_objectivePrevious = l_mode.ScoreObjectiveGet(l_levelNext - 1);
        float l_objectiveNext = l_mode.ScoreObjectiveGet(l_levelNext);

        //  Move the score parent.
        float l_scoreRatio = (l_scoreNext - l_objectivePrevious)
            / (l_objectiveNext - l_objectivePrevious);

        float l_scrollXScoreNext = OFFSET
                            + l_scrollXLevelNext
                            + (l_scoreRatio * 3.25f);

        float l_scrollX = m_hudScrollPosition.x
            - l_scrollXScoreNext;

        if (m_hudScore.PositionGet().x < SCORE_SCROLL_TARGET_X)
        {
            m_hudScore.ScrollTo(SCORE_SCROLL_TARGET_X,
                                SCROLL_SPEED_MAX);
        }
        else
        {
            m_hudScroll.ScrollTo(l_scrollX, SCROLL_SPEED_MAX);
        }

        m_hudScroll.ExplicitUpdate();
        m_hudScore.ExplicitUpdate();

        for (int i = 0; i < l_levelCount; i++)
        {
            CHudLevel l_hudLevel = m_hudLevels[i];

            l_hudLevel.ExplicitUpdate();

            //  Extend the trail of calcified levels.
            if (i < m_scrollLevel)
            {
                l_hudLevel.TrailResize(LEVEL_SPACING);
            }
            else if (i == m_scrollLevel)
            {
                //  There's a chance that we're within the 0.7 offset or 0.8 space difference.
                //  Extend the first trail from the start logo only if that's the case.
                float l_trailLength = m_hudScore.PositionGet().x - l_hudLevel.PositionGet().x;
                l_trailLength = Mathf.Max(0, l_trailLength);

                l_hudLevel.TrailResize(l_trailLength);
            }
            else
            {
                l_hudLevel.TrailResize(0);
            }
        }

        //  Now that we know the next level, initialize its levels if it's the next earned level.
        if (m_scrollLevel < l_levelNext)
        {
            int l_level = m_scrollLevel + 1;   //  Next level.

            if (l_level < l_levelCount)
            {
                //  Hide the next level's objective text.
                CHudLevel l_hudLevelNext = m_hudLevels[l_level];
                l_hudLevelNext.ObjectiveDeactivate();

                //  Illuminate the level for the pass made by the score text.
                float l_lerpLength = l_hudLevelNext.PositionGet().x - m_hudScore.PositionGet().x;

                if (l_lerpLength <= OFFSET)
                {
                    //  Inversely retrieve the lerp of the current trail length.
                    float l_lerp = 1.0f - (l_lerpLength / OFFSET);
                    l_lerp = Mathf.Min(l_lerp, 1.0f);
                    l_hudLevelNext.LevelColor(l_lerp);
                }

                if (l_lerpLength <= 0)
                {
                    l_hudLevelNext.LevelColor(1.0f);
                    m_hudScore.BrushColorSet(CModeMove.LevelColorGet(l_level + 1));

                    m_scrollLevel = l_level;
                }
            }
        }
    }

    //  Given a whole score value, return how much the level scroller needs 
    //  to move on the X axis to reach the right position on the screen.
    private float ScrollXGet(int a_score)
    {
        AMode l_mode = m_game.ModeGet();

        //  Calculate how much the score parent has to move in total.
        //  Calculate position.
        int l_scoreLevel = CModeMove.ScoreLevelGet(a_score);
        float l_scrollXLevel = LEVEL_SPACING
            * l_scoreLevel;
        float l_scorePrevious = l_mode.ScoreObjectiveGet(l_scoreLevel - 1);
        float l_scoreNext = l_mode.ScoreObjectiveGet(l_scoreLevel);
        float l_scoreRatio = (a_score - l_scorePrevious)
            / (l_scoreNext - l_scorePrevious);

        return OFFSET
            + l_scrollXLevel
            + (l_scoreRatio * 3.25f);
    }
    #endregion
}
