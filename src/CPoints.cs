/*
 * Floating score popup that shows up to three tinted digits. Spawn lays out the hundred, decade
 * and unit CPointsDigit children around the position. A state machine then waits for the delay,
 * fades and scales in, stays shown, fades out and deactivates. The three digit actors are created
 * once in Awake and reused on every spawn. Sorting orders come from a_order, so separate popups
 * don't interleave their layers.
 */
using System;
using UnityEngine;

public class CPoints : AActor
{
    private enum EState
    {
        WAITING,
        FADING_IN,
        SHOWN,
        FADING_OUT
    };

    private const float FADE_IN_DURATION = 0.4f;
    private const float SHOW_DURATION = 1f;
    private const float FADE_OUT_DURATION = 0.3f;
    private const float SCALE = 1f;
    private const float SPEED = 0.3f;

    private EState m_state = EState.WAITING;
    private CPointsDigit m_unit;
    private CPointsDigit m_decade;
    private CPointsDigit m_hundred;
    private CTimer m_stateTimer = new CTimer();

    protected override void Awake()
    {
        base.Awake();

        CGameManager gameManager = CGameManager.Get();
        // Created once as children of this actor. Spawn only moves, sets and toggles them.
        m_unit = AManager.Instantiate<CPointsDigit>(gameManager.m_spritePrefab, m_transform, m_transform.position);
        m_decade = AManager.Instantiate<CPointsDigit>(gameManager.m_spritePrefab, m_transform, m_transform.position);
        m_hundred = AManager.Instantiate<CPointsDigit>(gameManager.m_spritePrefab, m_transform, m_transform.position);
    }

    public void Spawn(Vector3 a_position, int a_color, int a_points, int a_order, float a_showDelay)
    {
        m_transform = this.transform;
        m_transform.position = a_position;

        Color color = CBlock.SpriteColorGet(a_color);

        // Each popup uses six orders. With POINTS at 103 and a_order 2, order is 115: unit
        // 115/116, decade 117/118, hundred 119/120.
        int order = ((int)DSprite.EOrder.POINTS) + a_order * 2 * 3;

        Vector3 position = a_position;
        bool hundred = a_points >= 100;
        if (hundred == true)
        {
            // Only the last three digits appear, so 1234 shows 2, 3, 4.
            int hundredDigit = (a_points / 100) % 10;

            // With three digits, hundred sits at -WIDTH, decade at the center and unit at +WIDTH.
            // With two, 42 puts 4 at x-0.19 and 2 at x+0.19. A single digit is centered.
            position.x += (-CPointsDigit.WIDTH);
            m_hundred.Set(position, hundredDigit, color, order + 4);
            m_hundred.Activate();
        }
        else
        {
            m_hundred.Deactivate();
        }

        bool decade = a_points >= 10;
        if (decade == true)
        {
            int decadeDigit = (a_points / 10) % 10;

            position = a_position;
            if (hundred == false)
            {
                position.x += (-CPointsDigit.WIDTH_HALF);
            }
            m_decade.Set(position, decadeDigit, color, order + 2);
            m_decade.Activate();
        }
        else
        {
            m_decade.Deactivate();
        }

        int unitDigit = a_points % 10;

        position = a_position;
        if (hundred == true)
        {
            position.x += CPointsDigit.WIDTH;
        }
        else if (decade == true)
        {
            position.x += CPointsDigit.WIDTH_HALF;
        }

        m_unit.Set(position, unitDigit, color, order);
        m_unit.Activate();

        // Scale and alpha start at 0 so nothing is visible during the wait.
        ScaleSet(0f);

        AlphaSet(0f);

        Activate();

        // WAITING hides the popup until a_showDelay runs out.
        StateChange(EState.WAITING, a_showDelay);
    }

    public override void ExplicitUpdate()
    {
        switch (m_state)
        {
            case EState.WAITING:
            {
                if (m_stateTimer.OverIs() == true)
                {
                    StateChange(EState.FADING_IN, FADE_IN_DURATION);
                    return;
                }
                break;
            }

            case EState.FADING_IN:
            {
                MoveUp();

                // Alpha and scale share one factor and are snapped to 1 when fading in ends.
                float alphaNormalized = 1f - CMath.Normalize(m_stateTimer.Get(), FADE_IN_DURATION);
                float alpha = CMath.Interpolate(alphaNormalized, 0f, 1f);
                AlphaSet(alpha);

                float scale = CMath.Interpolate(alphaNormalized, 0f, 1f);
                ScaleSet(scale);

                if (m_stateTimer.OverIs() == true)
                {
                    AlphaSet(1f);

                    ScaleSet(1f);

                    // Returning skips the timer Update below, so the new timer isn't advanced in
                    // the same call.
                    StateChange(EState.SHOWN, SHOW_DURATION);
                    return;
                }
                break;
            }

            case EState.SHOWN:
            {
                MoveUp();

                if (m_stateTimer.OverIs() == true)
                {
                    StateChange(EState.FADING_OUT, FADE_OUT_DURATION);
                    return;
                }
                break;
            }

            case EState.FADING_OUT:
            {
                MoveUp();

                float alphaNormalized = 1f - CMath.Normalize(m_stateTimer.Get(), FADE_OUT_DURATION);
                float alpha = CMath.Interpolate(alphaNormalized, 1f, 0f);
                AlphaSet(alpha);

                if (m_stateTimer.OverIs() == true)
                {
                    AlphaSet(0f);

                    Deactivate();                
                }
                break;
            }
        }

        m_stateTimer.Update();
    }

    private void StateChange(EState a_state, float a_duration)
    {
        m_state = a_state;

        m_stateTimer.Start(a_duration);

        switch (m_state)
        {
            case EState.WAITING:
            {
                // Visibility is switched only at the WAITING and FADING_IN boundaries. Fading out
                // relies on alpha alone.
                Hide();
                break;
            }

            case EState.FADING_IN:
            {
                Show();
                break;
            }                               

            case EState.SHOWN:
            {
                break;
            }
        }
    }

    private void MoveUp()
    {
        Vector3 position = m_transform.position;
        // Fixed step per update, independent of frame time.
        position.y += SPEED * CTime.UPDATE_DURATION;
        m_transform.position = position;
    }

    public void AlphaSet(float a_alpha)
    {
        // Sets all three digits, including any that Spawn deactivated.
        m_unit.AlphaSet(a_alpha);
        m_decade.AlphaSet(a_alpha);
        m_hundred.AlphaSet(a_alpha);
    }
}
