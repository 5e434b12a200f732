/*
 * Scrolls its transform along X toward a target with an accelerate-then-brake profile. ScrollTo
 * sets the target and cap, and ExplicitUpdate must be called every frame. Each call moves the
 * transform by the current speed times a fixed 0.02 frame time, whatever time really passed.
 */
using UnityEngine;

public class CHudScrollable : AHud
{
    #region ATTRIBUTES
    /// <summary>
    /// Used only in the braking-distance estimate; the speed itself changes by SPEED_STEP per
    /// update.
    /// </summary>
    private const float ACCELERATION = 1.5f;

    //  Fixed frame time and the speed change applied per frame.
    private const float FRAME_TIME = 0.02f;
    private const float SPEED_STEP = 0.03f;
    #endregion

    #region PROPERTIES
    private bool m_scrolling;

    //  Scrolling.
    private float m_scrollTargetX;
    protected float m_scrollSpeed;
    protected float m_scrollSpeedMax;
    #endregion

    #region CONSTRUCTORS
    public CHudScrollable()
    { }
    #endregion

    #region EVENTS
    protected override void Awake()
    {
        base.Awake();

        //  Prepare parameters.
        m_scrolling = false;
        m_scrollTargetX = 0;
        m_scrollSpeed = 0;
    }

    public void ScrollTo(float a_targetX,
                         float a_speedMax)
    {
        // Speed resets only when a new scroll starts; retargeting mid-scroll keeps the current
        // speed.
        if (!m_scrolling)
        {
            m_scrolling = true;
            m_scrollSpeed = 0;
        }

        m_scrollTargetX = a_targetX;
        m_scrollSpeedMax = a_speedMax;
    }

    public override void ExplicitUpdate()
    {
        if (m_scrolling)
        {
            Vector3 l_position = m_transform.position;
            float l_difference = m_scrollTargetX - l_position.x;
            float l_distance = Mathf.Abs(l_difference);

            // Braking distance is v² / (2a); at speed 3 that is 9 / 3 = 3 units.
            float l_distanceBraking = m_scrollSpeed * m_scrollSpeed / (2 * ACCELERATION);

            if (l_distance < l_distanceBraking)
            {
                //  Slow down.
                m_scrollSpeed -= SPEED_STEP;
                // While braking the speed never drops below SPEED_STEP, so the transform keeps
                // creeping toward the target.
                m_scrollSpeed = Mathf.Max(m_scrollSpeed, SPEED_STEP);
            }
            else
            {
                //  Speed up.
                m_scrollSpeed += SPEED_STEP;
                m_scrollSpeed = Mathf.Min(m_scrollSpeed, m_scrollSpeedMax);
            }

            // At speed 3 this moves 0.06 units per update.
            float l_scrollDistance = m_scrollSpeed * FRAME_TIME;

            // Snapping once the remaining distance fits in one step prevents overshoot and ends
            // the scroll with speed 0.
            if (l_distance <= l_scrollDistance)
            {
                //  Finish scroll by snapping into target X.
                l_position.x = m_scrollTargetX;
                m_transform.position = l_position;

                m_scrolling = false;
                m_scrollSpeed = 0;
            }
            else
            {
                //  Scroll, taking reached speed in account.
                l_position.x = (l_difference > 0) 
                                ? l_position.x + l_scrollDistance 
                                : l_position.x - l_scrollDistance;
                m_transform.position = l_position;
            }
        }
    }
    #endregion
}
