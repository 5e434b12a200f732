/*
 * Draws a quit button, a background with an icon, and opens the in-game quit popup when a touch
 * that pressed the icon is lifted over it. Update polls the touch manager each frame with the same
 * press, release and ignore flags as the help button. Pause hides the icon and skips input;
 * OnButton also refuses to act while the icon is hidden. Unlike the help button, dragging off
 * while pressed releases without ignoring the touch.
 */
using UnityEngine;

public class CHudQuit : AHud
{
    #region ATTRIBUTES
    //  Reference(s).
    private CGameManager m_game;
    private CSprite m_background;
    private CSprite m_icon;

    private bool m_pressed;
    private bool m_touchIgnored;

    private bool m_paused;
    #endregion

    #region PROPERTIES
    #endregion

    #region CONTRUCTORS
    public CHudQuit() { }
    #endregion

    #region GETTERS / SETTERS
    public void Pause()
    {
        // Hiding the icon also disables OnButton, which checks the icon's visibility.
        m_icon.Hide();

        m_paused = true;
    }

    public void Resume()
    {
        m_icon.Show();

        m_paused = false;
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
        m_background.SpriteSet(l_atlas, "QuitBkg");
        m_background.OrderSet(l_order);

        Vector3 l_iconPosition = m_transform.position;

        // The icon sits 0.42 units right of and 0.36 units below the background's centre.
        l_iconPosition.x += 0.42f;
        l_iconPosition.y -= 0.36f;

        m_icon = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, l_iconPosition);
        m_icon.SpriteSet(l_atlas, "QuitIcon");
        m_icon.OrderSet(l_order + 1);
        m_icon.ColorSet(Color.white);
    }

    public void Update()
    {
        if (m_paused)
        {
            //  When paused, skip the input function completely.
            return;
        }

        CTouchManager l_touch = TSingleton<CTouchManager>.Get();

        // Both the start and current touch points must hit the icon.
        bool l_onButtonIs = ScreenCheck(l_touch.PositionInitialGet())
            && ScreenCheck(l_touch.PositionCurrentGet());

        // While pressed, lifting over the icon fires the button, and lifting or dragging off it
        // only releases. Because the touch is not ignored, dragging back onto the icon can press
        // again within the same touch.
        if (m_pressed)
        {
            //  RELEASE.
            if (!l_touch.TouchedIs() && l_onButtonIs)
            {
                //  Release.
                Release();

                //  Input event.
                OnButton();
            }
            else if (!l_touch.TouchedIs() || !l_onButtonIs)
            {
                //  Release.
                Release();
            }
        }
        else if (l_touch.TouchedIs()
            && l_onButtonIs)
        {
            //  PRESS.
            Press();
        }
        else if (l_touch.TouchedIs())
        {
            //  DRAG IN.
            TouchIgnore();
        }
        else
        {
            //  RELEASE.
            Release();
        }
    }

    /// <summary>
    /// Hit-tests the icon; any result of zero or more counts as a hit.
    /// </summary>
    private bool ScreenCheck(Vector3 l_position)
    { return (m_icon.ScreenCheck(l_position, l_position, 0) >= 0.0f); }

    //  Press: when it just registers a touch and is not yet released.
    private void Press()
    {
        // A touch that started off the button stays ignored until Release clears the flag once the
        // touch ends.
        if (m_touchIgnored) 
        { return; }

        m_pressed = true;

        //  Feedback.
        m_icon.ScaleSet(1.2f);
    }

    private void TouchIgnore()
    { m_touchIgnored = true; }

    //  Release: when it no longer registers a touch.
    private void Release()
    {
        m_pressed = false;
        m_touchIgnored = false;

        //  Feedback.
        m_icon.ScaleSet(1.0f);
    }

    //  Input event.
    public void OnButton()
    {
        //  Disabled.
        if (!m_icon.VisibleIs()) { return; }

        // Opens the in-game popup with its quit content through the menu manager singleton.
        CMenuManager l_menu = TManagerSingleton<CMenuManager>.Get();
        l_menu.PopupOpen(CMenuManager.EPopup.INGAME, CMenuManager.EPopupContent.INGAME_QUIT);
    }
    #endregion
}
