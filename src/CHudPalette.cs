/*
 * Draws the palette: six colour indicators in a ring around a background, plus a chain counter and
 * a message shown while a grid block is selected. ExplicitUpdate first updates every indicator,
 * and each one animates itself from the grid's selection colour flags. It then reads the selected
 * block and the selection count to style the counter: dimmed below CHAIN_LENGTH_MIN, smaller from
 * two digits on, with a "BEST CHAIN" or "LONG CHAIN" message at the grid's thresholds. Pause tints
 * every indicator grey and Resume restores each one's own colour.
 */
using UnityEngine;

public class CHudPalette : CSprite
{
    #region ATTRIBUTES
    private const float RADIUS = 0.38f;
    /// <summary>
    /// Sets both the indicator array size and the angular spacing, 60 degrees per colour.
    /// </summary>
    private const int COLORS_COUNT = 6;
    /// <summary>
    /// Chains shorter than 5 are drawn at 0.7 alpha.
    /// </summary>
    private const int CHAIN_LENGTH_MIN = 5;

    //  Reference(s).
    private CGameManager m_game;
    private CSprite m_background;
    private CHudPaletteColor[] m_colors;
    private Sprite m_spriteColor;
    private CSprite m_textBackground;
    private CText m_textCount;
    private CText m_textMessage;
    #endregion

    #region PROPERTIES
    #endregion

    #region CONTRUCTORS
    public CHudPalette() { }
    #endregion

    #region GETTERS / SETTERS
    public void Pause()
    {
        for (int i = 0; i < COLORS_COUNT; i++)
        {
            // This sets the colour directly; an indicator that is in the middle of hiding or
            // showing overwrites it on its next ExplicitUpdate.
            m_colors[i].ColorSet(DColor.BUTTON_DISABLED);
        }
    }

    public void Resume()
    {
        for (int i = 0; i < COLORS_COUNT; i++)
        {
            m_colors[i].ColorShownSet();
        }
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

        Vector3 l_backgroundPosition = m_transform.position;

        m_background = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, l_backgroundPosition);
        m_background.SpriteSet(l_atlas, "Palette");
        m_background.OrderSet(l_order + 1);

        // Looked up once and shared by every indicator.
        m_spriteColor = l_atlas.SpriteFind("PaletteColor");

        //  Color indicators.
        m_colors = new CHudPaletteColor[COLORS_COUNT];

        // Each slot index equals the colour id passed in, so m_colors[i] is colour i whatever the
        // creation order.
        m_colors[4] = ColorSpawn(4);
        m_colors[5] = ColorSpawn(5);
        m_colors[0] = ColorSpawn(0);
        m_colors[1] = ColorSpawn(1);
        m_colors[2] = ColorSpawn(2);
        m_colors[3] = ColorSpawn(3);


        Vector3 l_textBackgroundPosition = m_transform.position;

        // The counter background sits 0.8 units right of the palette centre; the count text sits
        // 1.42 right and 0.06 down.
        l_textBackgroundPosition.x += 0.8f;

        m_textBackground = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, l_textBackgroundPosition);
        m_textBackground.SpriteSet(l_atlas, "ChainCountBkg");
        m_textBackground.OrderSet(l_order);

        Vector3 l_textPosition = m_transform.position;

        l_textPosition.x += 1.42f;
        l_textPosition.y -= 0.06f;

        m_textCount = AManager.Instantiate<CText>(m_game.TextPrefabGet(), m_transform, l_textPosition);
        m_textCount.ColorSet(Color.white);
        m_textCount.AnchorSet(TextAnchor.MiddleCenter);

        Vector3 l_messagePosition = m_transform.position;

        l_messagePosition.x += 0.78f;
        l_messagePosition.y -= 0.265f;

        m_textMessage = AManager.Instantiate<CText>(m_game.TextPrefabGet(), m_transform, l_messagePosition);
        m_textMessage.ColorSet(DColor.ORANGE);
        m_textMessage.AnchorSet(TextAnchor.UpperLeft);
        m_textMessage.AlignmentSet(TextAlignment.Left);
        m_textMessage.ScaleSet(CApplication.ResolutionLowIs() ? 0.5f : 0.4f);
        // Hidden until a long or best chain is selected.
        m_textMessage.Hide();
    }

    public override void ExplicitUpdate()
    {
        //  Color visibility.
        for (int i = 0; i < COLORS_COUNT; i++)
        {
            m_colors[i].ExplicitUpdate();
        }

        //  Chain count.
        CGrid l_grid = TSingleton<CGrid>.Get();
        CBlock l_block = l_grid.BlockSelectedGet();

        //  Only show when a block is selected.
        if (l_block != null)
        {
            int l_count = l_grid.CellsSelectedCount();
            float l_alpha = 1.0f;

            //  As the content is variable, it is important to calculate
            //  it every frame. Rendering will still be at the pace of FPS.
            Color l_colorSelected = l_block.SpriteColorGet();

            // A count of 3 gives alpha 0.7 for the background and the text; 5 or more keeps 1.0.
            if (l_count < CHAIN_LENGTH_MIN)
            {
                l_alpha = 0.7f;
            }

            // One digit uses scale 0.84 and two or more use 0.74, so 9 draws larger than 10.
            if (l_count < 10)
            {
                m_textCount.ScaleSet(0.84f);
            }
            else
            {
                m_textCount.ScaleSet(0.74f);
            }

            m_textBackground.ColorSet(l_colorSelected);
            m_textBackground.AlphaSet(l_alpha);
            m_textCount.ColorAlphaSet(l_alpha);
            m_textCount.CaptionSet("" + l_count);

            m_textBackground.Show();
            m_textCount.Show();

            // The best-chain check comes first, so a count that meets both thresholds shows "BEST
            // CHAIN" in orange; a long chain uses the block's colour.
            if (l_count >= l_grid.CellsPlayableMaxLengthGet())
            {
                m_textMessage.CaptionSet("BEST CHAIN");
                m_textMessage.ColorSet(DColor.ORANGE);
                m_textMessage.Show();
            }
            else if (l_count >= CGrid.CELLS_LENGTH_LONG)
            {
                m_textMessage.CaptionSet("LONG CHAIN");
                m_textMessage.ColorSet(l_colorSelected);
                m_textMessage.Show();
            }
            else
            {
                m_textMessage.Hide();
            }
        }
        else
        {
            m_textBackground.Hide();
            m_textCount.Hide();
            m_textMessage.Hide();
        }
    }

    private CHudPaletteColor ColorSpawn(int a_color)
    {
        //  Angle difference between colors when arranged 
        //  in a circe.
        float l_angleSeparation = (2 * Mathf.PI) / COLORS_COUNT;

        //  Rotate the arrangement back by two colors.
        float l_offset = (-2) * l_angleSeparation;

        // The angle is (colour - 2) × 60°. Colour 2 lands at 0°, 0.38 units right of centre.
        // Colour 0 lands at -120°, about (-0.19, -0.33) from centre.
        float l_angle = l_offset
                      + (1.0f * a_color
                      * l_angleSeparation);

        Vector3 l_colorPosition = m_transform.position;

        l_colorPosition.x += RADIUS * Mathf.Cos(l_angle);
        l_colorPosition.y += RADIUS * Mathf.Sin(l_angle);

        CHudPaletteColor l_hudPaletteColor
            = AManager.Instantiate<CHudPaletteColor>(m_game.m_spritePrefab, m_transform, l_colorPosition);

        // A Unity object converts to false when it is null or destroyed, so Initialize runs only
        // on a live instance.
        if (l_hudPaletteColor)
        {
            l_hudPaletteColor.Initialize(m_spriteColor,
                                               a_color);
        }

        return l_hudPaletteColor;
    }
    #endregion
}
