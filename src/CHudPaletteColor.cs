/*
 * Animates one palette indicator between its block colour and a pale hidden colour. A four-state
 * machine drives it. SHOWN and HIDDEN poll the grid's selection colour flags and whether the mode
 * is over. HIDING and SHOWING blend the colour over 0.12 s and about 0.4 s, then settle.
 * Initialize must run before ExplicitUpdate, because it sets m_mode, the colour bit and both
 * colours. m_stateTime is cleared on every state change and advances at the end of each update
 * that keeps the state.
 */
using UnityEngine;

public class CHudPaletteColor : CSprite
{
    #region ATTRIBUTES
    //  Visual constant(s).
    private const float WHITE_INTENSITY = 0.85f;

    private const float SHOWING_DURATION = 0.39999998f;
    private const float HIDING_DURATION = 0.12f;

    /// <summary>
    /// Both alpha bounds are 1.0, so the alpha blends below run between equal endpoints and the
    /// final AlphaSet gives full opacity.
    /// </summary>
    private const float ALPHA_MIN = 1.0f;
    private const float ALPHA_MAX = 1.0f;

    //  Reference(s).
    private AMode m_mode;
    #endregion

    #region PROPERTIES
    private int m_colorFlag;

    //  State.
    public enum EState
    {
        SHOWING,
        SHOWN,
        HIDING,
        HIDDEN
    }
    private EState m_state = EState.SHOWN;
    private CTime m_stateTime = new CTime();

    private Color m_colorShown = Color.black;
    private Color m_colorHidden = Color.white;
    #endregion

    #region CONTRUCTORS
    public CHudPaletteColor() { }
    #endregion

    #region GETTERS / SETTERS
    public void Initialize(Sprite a_sprite,
                            int a_color)
    {
        m_transform = base.transform;

        m_mode = TManagerSingleton<CGameManager>.Get().ModeGet();

        // One bit per colour; colour 3 gives 8 (binary 1000), which is tested against the grid's
        // selection flags.
        m_colorFlag = 1 << a_color;

        m_colorShown = CBlock.SpriteColorGet(a_color);
        // White scaled by 0.85 in all four channels, alpha included.
        m_colorHidden = ((Color.white) * WHITE_INTENSITY);

        SpriteSet(a_sprite);
        // Colour 0 draws at HUD + 2, above the palette background at HUD + 1; each later colour
        // draws one layer higher.
        OrderSet((int)DSprite.EOrder.HUD + a_color + 2);
        ColorSet(m_colorShown);
        ScaleSet(1.0f);

        StateChange(EState.SHOWN);
    }

    public void ColorShownSet()
    {
        ColorSet(m_colorShown);
    }
    #endregion

    #region EVENTS
    public override void ExplicitUpdate()
    {
        switch (m_state)
        {
            case EState.SHOWN:
                int l_palette = TSingleton<CGrid>.Get().SelectionColorFlagGet();

                // Hides when this colour's bit is missing from the selection or the mode is over.
                // For example, flag 4 against selection 0b0011 gives 4 & 3 = 0, so it hides.
                if (((m_colorFlag & l_palette) == 0)
                    || (m_mode.OverIs()))
                {
                    StateChange(EState.HIDING);

                    // Returning early skips the timer update, so the new state starts from a
                    // cleared timer.
                    return;
                }
                break;
            case EState.HIDDEN:
                int l_paletteHidden = TSingleton<CGrid>.Get().SelectionColorFlagGet();

                // The reverse of the SHOWN test: it shows again only when its bit is selected and
                // the mode is still running.
                if (((m_colorFlag & l_paletteHidden) != 0)
                    && (!m_mode.OverIs()))
                {
                    StateChange(EState.SHOWING);

                    return;
                }
                break;
            case EState.HIDING:
                if (m_stateTime.LowerIs(HIDING_DURATION))
                {
                    // The blend factor is the elapsed share of HIDING_DURATION, taking the colour
                    // from shown toward hidden.
                    float l_lerpHiding = CMath.Normalize(m_stateTime.Get(), HIDING_DURATION);

                    ColorSet(Color.Lerp(m_colorShown, m_colorHidden, l_lerpHiding));

                    float l_alphaHiding = CMath.Interpolate(l_lerpHiding,
                                                             ALPHA_MAX, 
                                                             ALPHA_MIN);
                    AlphaSet(l_alphaHiding);
                }
                else
                {
                    AlphaSet(ALPHA_MIN);
                    StateChange(EState.HIDDEN);

                    return;
                }
                break;
            case EState.SHOWING:
                if (m_stateTime.LowerIs(SHOWING_DURATION))
                {
                    // Same as hiding, but over SHOWING_DURATION and from the hidden colour back to
                    // the shown one.
                    float l_lerpShowning = CMath.Normalize(m_stateTime.Get(), SHOWING_DURATION);

                    ColorSet(Color.Lerp(m_colorHidden, m_colorShown, l_lerpShowning));

                    float l_alpha = CMath.Interpolate(l_lerpShowning, ALPHA_MAX, ALPHA_MIN);
                    AlphaSet(l_alpha);
                }
                else
                {
                    AlphaSet(ALPHA_MIN);
                    StateChange(EState.SHOWN);

                    return;
                }
                break;
        }

        // Reached only when the state did not change during this update.
        m_stateTime.Update();
    }

    private void StateChange(EState a_state)
    {
        m_state = a_state;
        m_stateTime.Clear();
    }
    #endregion
}
