/*
 * Builds the score marker that rides the levels track: a brush over its background, an arrow, the
 * score text and, when a stored highscore exists, a hidden "NEW RECORD" caption. Because it is a
 * CHudScrollable, each ExplicitUpdate first advances any scroll and then calls Refresh. Refresh
 * reads the current mode's score, rewrites the caption only when the score changes, and reveals
 * the record caption the first time the score beats the stored highscore.
 */
using UnityEngine;

public class CHudLevelScore : CHudScrollable
{
    #region ATTRIBUTES
    public const float SIZE = 0.6f;
    public const float SIZE_HALF = SIZE / 2.0f;

    //  Reference(s).
    private CGameManager m_game;
    private CSprite m_brushBackground;
    private CSprite m_brush;
    private CSprite m_arrow;
    private CText m_textScore;
    private CText m_textRecord;

    //  Highscore.
    private int m_highscore;
    #endregion

    #region PROPERTIES
    /// <summary>
    /// Starts at -1 so that the first Refresh writes the caption even for a score of 0.
    /// </summary>
    private int m_scoreLast = -1;
    #endregion

    #region CONTRUCTORS
    public CHudLevelScore() { }
    #endregion

    #region GETTERS / SETTERS
    public void BrushColorSet(Color a_color)
    {
        m_brush.ColorSet(a_color);
    }
    #endregion

    #region EVENTS
    protected override void Awake()
    {
        base.Awake();

        //  Get references.
        m_game = TManagerSingleton<CGameManager>.Get();

        //  Parameterize.
        CAtlas l_atlas = m_game.AtlasGet();
        int l_order = (int)DSprite.EOrder.HUD;

        //  Level score
        Vector3 l_backgroundPosition = m_transform.position;

        m_brushBackground = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, l_backgroundPosition);
        m_brushBackground.SpriteSet(l_atlas, "LevelCurrentBkg");
        m_brushBackground.OrderSet(l_order + 2);
        m_brushBackground.ColorSet(Color.white);

        m_brush = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, l_backgroundPosition);
        m_brush.SpriteSet(l_atlas, "LevelCurrent");
        m_brush.OrderSet(l_order + 3);
        // The brush shows level 1's colour until BrushColorSet replaces it.
        m_brush.ColorSet(CModeMove.LevelColorGet(1));

        Vector3 l_arrowPosition = m_transform.position;
        l_arrowPosition.y += 0.72f;

        //  Score GUI.
        m_arrow = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, l_arrowPosition);
        m_arrow.SpriteSet(l_atlas, "ArrowScore");
        m_arrow.OrderSet(l_order + 3);
        m_arrow.ScaleSet(1.0f);
        m_arrow.ColorSet(Color.black);
        m_arrow.AlphaSet(0.75f);

        Vector3 l_textPosition = m_transform.position;
        l_textPosition.y += 0.8192f;

        m_textScore = AManager.Instantiate<CText>(m_game.TextPrefabGet(), m_transform, l_textPosition);
        m_textScore.ColorSet(Color.black);
        m_textScore.ColorAlphaSet(0.75f);
        m_textScore.AnchorSet(TextAnchor.LowerCenter);
        m_textScore.AlignmentSet(TextAlignment.Center);
        // Text scale uses SIZE, 0.6.
        m_textScore.ScaleSet(SIZE);

        //  Record.
        m_highscore = CApplication.HighscoreGet();

        // The record caption exists only when a highscore above 0 is stored. Refresh checks the
        // same condition before touching m_textRecord, so the null field is never used.
        if (m_highscore > 0)
        {
            Vector3 l_recordPosition = m_transform.position;
            l_recordPosition.y += 1.2168f;

            m_textRecord = AManager.Instantiate<CText>(m_game.TextPrefabGet(), m_transform, l_recordPosition);
            m_textRecord.ColorSet(Color.red);
            m_textRecord.ColorAlphaSet(0.75f);
            m_textRecord.AnchorSet(TextAnchor.LowerCenter);
            m_textRecord.AlignmentSet(TextAlignment.Center);
            m_textRecord.CaptionSet("NEW RECORD");
            // Scale 0.5 on low-resolution screens, 0.4 otherwise.
            m_textRecord.ScaleSet(CApplication.ResolutionLowIs() ? 0.5f : 0.4f);
            m_textRecord.Deactivate();
        }

        //  Score.
        Refresh();
    }

    public override void ExplicitUpdate()
    {
        base.ExplicitUpdate();

        Refresh();
    }

    private void Refresh()
    {
        AMode l_mode = m_game.ModeGet();

        //  Mode may not exist yet, in case we change this to always
        //  refresh, we should init mode some other way.
        if (l_mode == null) { return; }

        //  Score.
        int l_score = l_mode.ScoreGet();

        // Skipping unchanged scores avoids building the caption string on every update.
        if (l_score != m_scoreLast)
        {
            m_textScore.CaptionSet("" + l_score);

            m_scoreLast = l_score;
        }

        //  Record.
        if (m_highscore > 0
            && l_score > m_highscore)
        {
            m_textRecord.Activate();

            // Zeroing the stored highscore makes the record caption activate once and stops
            // further checks. For example, with a highscore of 120, a score of 121 activates the
            // caption and sets m_highscore to 0.
            m_highscore = 0;
        }
    }
    #endregion
}
