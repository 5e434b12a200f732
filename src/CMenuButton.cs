/*
 * Menu button driven by NGUI press, drag and click events. A press tweens the scale up by 10%, a
 * release tweens it back, and a click runs the onClick delegates. Enable toggles the collider and
 * switches between the original widget color and icon and their disabled versions. On a draggable
 * button, a drag releases the press and blocks the following click until the next press.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Menu/Button")]
public class CMenuButton : AMenu
{
    const float SCALE_PRESSED = 1.1f;
    const float SCALE_DURATION = 0.1f;

    [HideInInspector]
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>
    /// When true, dragging cancels the press and suppresses the click that follows.
    /// </summary>
    public bool m_draggable;

    private UIWidget m_widget;
    private Collider m_collider;
    private UISprite m_icon;
    private Vector3 m_scaleReleased = Vector3.one;
    private Vector3 m_scalePressed = Vector3.one;
    private bool m_pressed;
    private Color m_color = Color.white;
    private bool m_dragged;
    private string m_iconName = string.Empty;

    public void Enable(bool a_enabled)
    {
        // The collider state is what EnabledIs reports, and every event handler checks it.
        m_collider.enabled = a_enabled;

        if (a_enabled == true)
        {
            m_widget.color = m_color;
        }
        else
        {
            m_widget.color = DColor.BUTTON_DISABLED;
        }

        if (m_icon != null)
        {
            if (a_enabled == true)
            {
                m_icon.spriteName = m_iconName;
            }
            else
            {
                // An icon named "Play" becomes "PlayDisabled", so the atlas needs a sprite with
                // that suffix.
                m_icon.spriteName = m_iconName + "Disabled";
            }
        }
    }

    public bool EnabledIs()
    {
        if (m_collider != null)
        {
            return(m_collider.enabled);
        }

        // A button without a collider counts as disabled.
        return false;
    }

    protected override void Awake()
    {
        base.Awake();

        m_widget = this.GetComponent<UIWidget>();
        m_collider = this.GetComponent<Collider>();
        Transform icon = m_transform.Find("Icon");
        if (icon != null)
        { 
            m_icon = icon.GetComponent<UISprite>();
        }

        // Scale, color and icon name are captured before Enable(true), because Enable restores
        // exactly these values. A local scale of 2 gives a pressed scale of 2.2.
        m_scaleReleased = m_transform.localScale;
        m_scalePressed = m_scaleReleased * SCALE_PRESSED;
        m_pressed = false;
        m_dragged = false;
        m_color = m_widget.color;
        if (m_icon != null)
        {
            m_iconName = m_icon.spriteName;
        }

        Enable(true);
    }

    protected void OnPress(bool a_pressed)
    {
        if (enabled == false || EnabledIs() == false)
        {
            return;
        }

        if (a_pressed == true)
        {
            Press();
        }
        else if (m_pressed == true)
        {
            Release();
        }
    }

    protected void OnDrag()
    {
        if (enabled == false || EnabledIs() == false || m_draggable == false)
        {
            return;
        }

        Release();
        // Set after Release so the next OnClick is ignored. Press clears it again.
        m_dragged = true;
    }

    protected void OnClick()
    {
        if (enabled == false || EnabledIs() == false || onClick == null || m_dragged == true)
        {
            return;
        }

        EventDelegate.Execute(onClick);
    }

    private void Press()
    {
        TweenScale tween = TweenScale.Begin(m_transform.gameObject, SCALE_DURATION, m_scalePressed);
        tween.method = UITweener.Method.EaseInOut;
        m_pressed = true;
        m_dragged = false;
    }

    private void Release()
    {
        if (m_pressed)
        {
            TweenScale tween = TweenScale.Begin(m_transform.gameObject, SCALE_DURATION, m_scaleReleased);
            tween.method = UITweener.Method.EaseInOut;
        }

        m_pressed = false;
    }
}
