/*
 * Shows the mode's remaining move count as a white centred number on a background. Initialize must
 * receive the mode before ExplicitUpdate is called, since Refresh reads m_mode.
 */
using UnityEngine;

public class CHudMove : AHud
{
    #region ATTRIBUTES    
    //  Reference(s).
    private CGameManager m_game;
    private AMode m_mode;
    private CSprite m_background;
    private CText m_text;
    #endregion
    
    #region PROPERTIES
    /// <summary>
    /// Starts at -1 so that the first Refresh always writes the caption, even when the count is 0.
    /// </summary>
    private int m_moveCountLast = -1;
    #endregion

    #region CONTRUCTORS
    public CHudMove() { }
    #endregion
    
    #region EVENTS
    protected override void Awake()
    {
        base.Awake();

        //  Get references.
        m_game = TManagerSingleton<CGameManager>.Get();

        //  Parameterize.
        CAtlas l_atlas = m_game.AtlasGet();

        Vector3 l_backgroundPosition = m_transform.position;

        m_background = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, l_backgroundPosition);
        m_background.SpriteSet(l_atlas, "MoveBkg");
        m_background.OrderSet((int)DSprite.EOrder.HUD);

        Vector3 l_textPosition = m_transform.position;
        // The text sits 1 unit left of and 0.07 units below the background's centre.
        l_textPosition.x -= 1.0f;
        l_textPosition.y -= 0.07f;

        m_text = AManager.Instantiate<CText>(m_game.TextPrefabGet(), m_transform, l_textPosition);
    }

    public void Initialize(AMode a_mode)
    {
        m_mode = a_mode;

        m_text.ColorSet(Color.white);
        m_text.ScaleSet(1.0f);
        m_text.AnchorSet(TextAnchor.MiddleCenter);
        m_text.AlignmentSet(TextAlignment.Center);

        Refresh();
    }

    public override void ExplicitUpdate()
    {
        Refresh();
    }

    private void Refresh()
    {
        //  Move.
        int l_moveCount = m_mode.MoveCountGet();

        // The caption string is rebuilt only when the count changes, not on every update.
        if (l_moveCount != m_moveCountLast)
        {
            m_text.CaptionSet("" + l_moveCount);

            m_moveCountLast = l_moveCount;
        }
    }
    #endregion
}
