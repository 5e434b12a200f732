/*
 * Floating feedback sprite for Nice, Great, Awesome and no more moves. Once spawned it fades and
 * scales in, stays shown, fades out and then deactivates. The sprites live in a static array that
 * ResourcesFind fills from the game manager's atlas, so ResourcesFind must run before any Spawn.
 * Each ExplicitUpdate advances the state, moves the sprite up except for the no-more-moves
 * message, and then ticks the state timer.
 */
using System;
using UnityEngine;

public class CMessage : CSprite
{
    public enum EType
    {
        NONE = -1,
        NICE,
        GREAT,
        AWESOME,
        NO_MORE_MOVE,
        COUNT
    };

    private enum EState
    {
        FADING_IN,
        SHOWN,
        FADING_OUT
    };

    private const float FADE_IN_DURATION = 0.4f;
    private const float SHOW_DURATION_DEFAULT = 0.6f;
    private const float SHOW_DURATION_NO_MORE_MOVES = 2f;
    private const float FADE_OUT_DURATION = 0.6f;
    private const float SPEED = 0.15f;

    /// <summary>
    /// Order must match EType from NICE to NO_MORE_MOVE, because index i here fills s_sprites[i].
    /// </summary>
    private static readonly string[] SPRITE_NAMES = new string[] { "Nice", "Great", "Awesome", "NoMoreMoves" };

    private EType m_type;
    /// <summary>
    /// Sized by COUNT (4), so the type given to Spawn must be 0 to 3. NONE (-1) would be out of
    /// range.
    /// </summary>
    private static Sprite[] s_sprites = new Sprite[(int)EType.COUNT];
    private EState m_state = EState.FADING_IN;
    private CTimer m_stateTimer = new CTimer();
    private float m_showDuration = SHOW_DURATION_DEFAULT;

    public static void ResourcesFind()
    {
        CGameManager gameManager = CGameManager.Get();
        CAtlas atlas = gameManager.AtlasGet();

        for (int messageIdx = 0; messageIdx < SPRITE_NAMES.Length; ++messageIdx)
        {
            s_sprites[messageIdx] = atlas.SpriteFind(SPRITE_NAMES[messageIdx]);
        }
    }

    public void Spawn(Vector3 a_position, EType a_type)
    {
        m_transform = this.transform;
        m_transform.position = a_position;
        m_type = a_type;
        // Total life is 0.4 + 0.6 + 0.6 = 1.6 by default, and 0.4 + 2 + 0.6 = 3.0 for no more
        // moves.
        m_showDuration = m_type == EType.NO_MORE_MOVE ? SHOW_DURATION_NO_MORE_MOVES : SHOW_DURATION_DEFAULT;

        SpriteSet(s_sprites[(int)m_type]);
        // Starts invisible and at zero scale, and then grows as it fades in.
        AlphaSet(0f);
        ScaleSet(0f);
        Activate();

        StateChange(EState.FADING_IN, FADE_IN_DURATION);
    }

    public override void ExplicitUpdate()
    {
        if (!ActivatedIs())
        { 
            return;
        }
        
        switch (m_state)
        {
            case EState.FADING_IN:
            {
                MoveUp();

                // Alpha and scale use the same factor, so the message grows while it fades in.
                // Both are snapped to 1 when the timer ends.
                float alphaNormalized = 1f - CMath.Normalize(m_stateTimer.Get(), FADE_IN_DURATION);
                float alpha = CMath.Interpolate(alphaNormalized, 0f, 1f);
                AlphaSet(alpha);

                float scale = CMath.Interpolate(alphaNormalized, 0f, 1f);
                ScaleSet(scale);

                if (m_stateTimer.OverIs() == true)
                {
                    AlphaSet(1f);

                    ScaleSet(1f);

                    // Returning skips the timer Update at the end, so the fresh timer isn't
                    // advanced in the same call.
                    StateChange(EState.SHOWN, m_showDuration);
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

    private void StateChange(EState a_state, float a_waitDuration)
    {
        m_state = a_state;

        m_stateTimer.Start(a_waitDuration);
    }

    private void MoveUp()
    {
        if (m_type != EType.NO_MORE_MOVE)
        {
            Vector3 position = m_transform.position;
            // Moves by a fixed step per update (SPEED × CTime.UPDATE_DURATION), not by frame time.
            position.y += SPEED * CTime.UPDATE_DURATION;
            m_transform.position = position;
        }
    }
}
