/*
 * Builds one level node of the levels track. The frame sprite owns several children: a colour
 * fill, a number sprite, a trail leading toward the next node and, for every level but the first,
 * an objective caption above the node. Initialize must run after Awake and before LevelColor or
 * TrailResize, because it creates m_trail and the other children and sets m_level. LevelColor
 * fades the fill from grey toward the level's colour and tints the trail with the next level's
 * colour.
 */
using UnityEngine;

public class CHudLevel : CSprite
{
    #region ATTRIBUTES
    public const float SIZE = 0.8f;
    public const float SIZE_HALF = SIZE / 2;
    public const float LEVEL_FIRST_LENGTH_OFFSET = SIZE;
    /// <summary>
    /// Color times a float scales all four channels, so this is (0.6, 0.6, 0.6, 0.6): grey and
    /// partly transparent.
    /// </summary>
    public readonly Color COLOR_DISABLED = Color.white * 0.6f;

    //  Reference(s).
    private CGameManager m_game;
    private AMode m_mode;
    private CHudLevelTrail m_trail;
    private CSprite m_sprite;
    private CText m_textObjective;
    private CSprite m_levelNumber;
    #endregion

    #region PROPERTIES
    /// <summary>
    /// Stays -1 until Initialize stores the real index.
    /// </summary>
    private int m_level = -1;
    #endregion

    #region CONTRUCTORS
    public CHudLevel() { }
    #endregion

    #region GETTERS / SETTERS
    public void ObjectiveDeactivate()
    {
        if (m_textObjective != null) 
        { m_textObjective.Deactivate(); }
    }

    public void LevelColor(float a_lerp)
    {
        if (m_sprite != null)
        {
            // a_lerp 0 gives the disabled grey and 1 gives the full level colour; 0.5 lands
            // halfway between them.
            m_sprite.ColorSet(Color.Lerp(COLOR_DISABLED, 
                                           CModeMove.LevelColorGet(m_level), 
                                           a_lerp));
        }
        // The trail takes the colour of level m_level + 1, the node it leads to.
        m_trail.ColorSet(CModeMove.LevelColorGet(m_level + 1));

        m_trail.Show();
    }
    #endregion

    #region EVENTS
    protected override void Awake()
    {
        base.Awake();

        //  Get references.
        m_game = TManagerSingleton<CGameManager>.Get();
        m_mode = m_game.ModeGet();
    }

    public void Initialize(int a_level,
                           Sprite a_spriteLevelBackground,
                           Sprite a_spriteLevel,
                           Sprite a_spriteTrail)
    {
        m_level = a_level;

        //  Sorting order
        int l_order = (int)DSprite.EOrder.HUD;

        //  Trail.
        Vector3 l_trailPosition = m_transform.position;
        l_trailPosition.y += 0.01f;

        // The trail is raised 0.01 units and drawn at HUD + 1, under the frame (+4), the fill (+5)
        // and the number (+6).
        m_trail = AManager.Instantiate<CHudLevelTrail>(m_game.m_spritePrefab, m_transform, l_trailPosition);
        m_trail.SpriteSet(a_spriteTrail);
        m_trail.OrderSet(l_order + 1);

        //  Level frame.
        SpriteSet(a_spriteLevelBackground);
        OrderSet(l_order + 4);
        ColorSet(Color.white);

        //  Level color.
        Vector3 l_colorPosition = m_transform.position;

        m_sprite = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, l_colorPosition);
        m_sprite.SpriteSet(a_spriteLevel);
        m_sprite.OrderSet(l_order + 5);
        m_sprite.ColorSet(COLOR_DISABLED);

        //  Level number
        Vector3 l_levelNumberPosition = m_transform.position;
        l_levelNumberPosition.x += 0.01f;
        l_levelNumberPosition.y += 0.14f;

        m_levelNumber = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, l_levelNumberPosition);
        // The sprite name is one-based, so level 0 uses "Level1".
        m_levelNumber.SpriteSet(m_game.AtlasGet(), "Level" + (m_level + 1));
        m_levelNumber.OrderSet(l_order + 6);
        m_levelNumber.ColorSet(Color.white);

        // Level 0 gets no objective text, so m_textObjective stays null and ObjectiveDeactivate
        // does nothing for it.
        if (m_level == 0)
        {
            //  This HUD reference is the initial level, which is purely decorative.
            //  Skip the next steps and proceed to initialization.
            LevelColor(1.0f);
        }
        else
        {
            //  Level progress text
            Vector3 l_progressPosition = m_transform.position;
            l_progressPosition.y += 0.6505f;

            m_textObjective = AManager.Instantiate<CText>(m_game.TextPrefabGet(), m_transform, l_progressPosition);
            m_textObjective.ColorSet(DColor.GRAY_LIGHT);
            m_textObjective.ColorAlphaSet(0.75f);
            m_textObjective.ScaleSet(0.5f);
            m_textObjective.AnchorSet(TextAnchor.LowerCenter);
            m_textObjective.AlignmentSet(TextAlignment.Center);
            // The caption comes from the previous index; level 3 shows the objective caption for
            // index 2.
            m_textObjective.CaptionSet("" + m_mode.ScoreObjectiveCaptionGet(m_level - 1));
        }
    }

    public void TrailResize(float a_length)
    {
        m_trail.Resize(a_length);
    }
    #endregion
}
