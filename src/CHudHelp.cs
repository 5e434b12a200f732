/*
 * Draws a blue help button, a background with a child icon, and opens the help popup when a touch
 * is lifted over the icon. Update polls the touch manager every frame and drives two flags: Press
 * sets m_pressed and enlarges the button, Release clears both flags and restores the scale, and
 * TouchIgnore marks a touch that must not press the button again until it is lifted. Pause greys
 * the button and blocks all input until Resume.
 */
using UnityEngine;

public class CHudHelp : CSprite
{
    private CSprite m_icon;
    private bool m_pressed;
    private bool m_touchIgnored;
    private bool m_paused;

    #region CONTRUCTORS
    public CHudHelp() 
    { 
    }
    #endregion

    #region UTILS
    public void Pause()
    {
        ColorSet(DColor.BUTTON_DISABLED);

        m_paused = true;
    }

    public void Resume()
    {
        ColorSet(DColor.BLUE);

        m_paused = false;
    }
    #endregion

    #region EVENTS
    protected override void Awake()
    {
        base.Awake();

        CGameManager l_game = TManagerSingleton<CGameManager>.Get();
        CAtlas l_atlas = l_game.AtlasGet();
        int l_order = (int)DSprite.EOrder.HUD;

        SpriteSet(l_atlas, "HelpBkg");
        OrderSet(l_order);
        ColorSet(DColor.BLUE);

        Vector3 l_iconPosition = m_transform.position;
        // The icon sits 0.72 units left of the background's centre.
        l_iconPosition.x -= 0.72f;

        m_icon = AManager.Instantiate<CSprite>(l_game.m_spritePrefab, m_transform, l_iconPosition);
        m_icon.SpriteSet(l_atlas, "Help");
        m_icon.OrderSet(l_order + 1);
        m_icon.RadiusSet(0.6f);
    }

    public void Update()
    {
        if (m_paused)
        {
            //  When paused, skip the input function completely.
            return;
        }

        CTouchManager l_touch = TSingleton<CTouchManager>.Get();

        // Both the touch's starting point and its current point must hit the icon, so a touch that
        // began elsewhere never counts as on the button.
        bool l_onButtonIs = ScreenCheck(l_touch.PositionInitialGet())
            && ScreenCheck(l_touch.PositionCurrentGet());

        // While pressed, lifting over the icon fires the button, dragging off releases and ignores
        // the rest of the touch, and lifting off the icon only releases. Holding on the icon
        // changes nothing.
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
            //  DRAG OUT.
            else if (l_touch.TouchedIs() && !l_onButtonIs)
            {
                //  Release.
                Release();

                //  Ignore.
                TouchIgnore();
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
    /// Hit-tests against the icon, not the background; any result of zero or more counts as a hit.
    /// </summary>
    private bool ScreenCheck(Vector3 l_position)
    { return (m_icon.ScreenCheck(l_position, l_position, 0) >= 0.0f); }

    //  Press: when it just registers a touch and is not yet released.
    private void Press()
    {
        // Stops a touch that was dragged out, or that started off the button, from pressing it.
        // The flag is cleared only by Release, which runs once the touch ends.
        if (m_touchIgnored) 
        { return; }

        m_pressed = true;

        //  Feedback.
        ScaleSet(1.1f);
    }

    private void TouchIgnore()
    { m_touchIgnored = true; }
        
    //  Release: when it no longer registers a touch.
    private void Release()
    {
        m_pressed = false;
        m_touchIgnored = false;

        //  Feedback.
        ScaleSet(1.0f);
    }

    //  Input event.
    private void OnButton()
    {
        AMenu.PopupHelpOpen(CPopupHelp.EMode.HELP);
    }
    #endregion
}
