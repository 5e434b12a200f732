/*
 * Drives one block of the grid: its color, bonus type and sprite, its selection and hint flags,
 * and a state machine for spawning, falling with rebound, exploding, recoloring and game-over
 * dimming. Methods such as Spawn, Relocate, Explode or Recolor record a pending state.
 * ExplicitUpdate applies it through StateChangeHandle, then animates the current state once per
 * fixed step. Entering some states calls into the shared CGrid: it is told when a typed block
 * bursts and asked to relocate after an explosion. ResourcesFind must fill the static sprite table
 * before any block sets its type or color.
 */
using UnityEngine;

public class CBlock : CSprite
{
    //---------------------------------------------------------------------------//
    public enum EState
    {
        NONE = 0,

        // neutral
        KILLED,
        SPAWNING,
        FALLING,
        ANCHORED,

        // explosion
        PRE_EXPLODING_SPECIAL,
        /// <summary>
        /// ExplodingIs treats every value from here through EXPLODING_SPECIAL as exploding. A state
        /// placed inside this range becomes part of that test.
        /// </summary>
        EXPLODING_IN,
        EXPLODING_OUT,
        EXPLODING_BONUS,
        EXPLODING_SPECIAL,
        EXPLODED,

        // game over
        RECOLORING,
        TERMINATING,
        TERMINATED,
        CONTINUING,
    }

    public const int COLOR_BLUE = 0;
    public const int COLOR_GREEN = 1;
    public const int COLOR_YELLOW = 2;
    public const int COLOR_ORANGE = 3;
    public const int COLOR_RED = 4;
    public const int COLOR_VIOLET = 5;
    public const int COLOR_COUNT = 6;
    public const int COLOR_SELECTABLE_COUNT = 6;

    public const int COLOR_FLAG_NONE = 0;

    /// <summary>
    /// Each flag is 1 shifted by the matching color index, the form ColorSet stores in m_colorFlag.
    /// </summary>
    public const int COLOR_FLAG_BLUE = 1;
    public const int COLOR_FLAG_GREEN = 2;
    public const int COLOR_FLAG_YELLOW = 4;
    public const int COLOR_FLAG_ORANGE = 8;
    public const int COLOR_FLAG_RED = 16;
    public const int COLOR_FLAG_VIOLET = 32;

    /// <summary>
    /// Only bit COLOR_COUNT (6) is cleared, so bits 0 to 5 and every bit above 6 are set.
    /// ColorMatch against it is true for any of the six colors.
    /// </summary>
    public const int COLOR_FLAG_ALL = -1 & ~(1 << COLOR_COUNT);

    public const int TYPE_DEFAULT    = 0;
    public const int TYPE_MINUS     = 1;
    public const int TYPE_PIPE      = 2;
    public const int TYPE_POINT     = 3;
    public const int TYPE_PLUS      = 4;
    public const int TYPE_COUNT     = 5;

    /// <summary>
    /// Plain blocks have six sprite variations and each bonus type has three.
    /// </summary>
    public const int SPRITE_VARIATION_COUNT_DEFAULT  = 6;
    public const int SPRITE_VARIATION_COUNT_BONUS = 3;

    private const int FLAG_NONE = 0;

    /// <summary>
    /// Bits of m_flag. Explode, SpecialExplode and FlagClear reset all of them at once, including
    /// the tutorial mask.
    /// </summary>
    private const int FLAG_SELECTED = 1;
    private const int FLAG_COMBO_SEARCHED = 2;
    private const int FLAG_HINT = 4;

    private const int FLAG_TUTORIAL_MASK = 8;

    //---------------------------------------------------------------------------//
    private const float ACCELERATION = 0.33f;
    private const float SCALE_SELECTED = 0.7f;
    private const float SCALE_UNSELECTED = 1.0f;
    private const float SCALE_EXPLOSION = 1.1f;

    public const float EXPLOSION_IN_DURATION = 0.19999999f;
    public const float EXPLOSION_OUT_DURATION = 0.28f;
    public const float EXPLOSION_OUT_BONUS_DURATION = 0.120000005f;
    public const float EXPLOSION_DURATION = 0.48f;
    public const float EXPLOSION_SPECIAL_DELAY = 0.12f;
    public const float EXPLOSION_SPECIAL_DURATION = 0.48f;
    public const float EXPLOSION_SPECIAL_NOTIFY_TIME = 0.12f;

    private const float RECOLORING_DURATION = 1.1999999f;
    private const float TERMINATING_DURATION = 0.39999998f;
    private const float CONTINUING_DURATION = 0.39999998f;

    /// <summary>
    /// On each contact with the destination during a rebound, the speed is reversed and cut to 12%.
    /// A reversed speed slower than REBOUND_SPEED_MIN ends the rebound.
    /// </summary>
    private const float REBOUND_DAMPING = 0.12f;
    private const float REBOUND_SPEED_MIN = 0.66f;

    private const float HINT_DURATION = 2.3999999f;
    private const float TUTORIAL_MASK_DURATION = 0.5f;

    /// <summary>
    /// Selection sounds come in groups of eight that alternately count up and down; see Select.
    /// </summary>
    private const int SOUND_SELECTION_COUNT = 8;

    //---------------------------------------------------------------------------//
    protected int m_color;
    protected int m_colorPrevious;
    protected int m_type;
    protected int m_spriteVariation;

    private CGrid m_grid;

    /// <summary>
    /// StateChange writes the pending state and StateChangeHandle applies it. NONE means nothing is
    /// queued.
    /// </summary>
    private EState m_stateNext;
    private float m_stateNextWaitDuration;

    private int m_flag;

    private int m_bonusType;
    private int m_bonusColor;

    private float m_speed;
    /// <summary>
    /// Z depth at which a spawning block stops moving only in z and starts its diagonal fall.
    /// </summary>
    private float m_spawnEndZ;

    private bool m_rebounding;

    private int m_specialExplosionColor;

    private CBrush m_selectionBrush;

    private readonly int[] COLORS_MATCH = new int[] { 35, 7, 14, 28, 56, 49, 0 };
    private readonly int[] COLORS_MATCH_NEXT = new int[] { 3, 6, 12, 24, 48, 33, 0 };
    private readonly int[] COLORS_MATCH_PREVIOUS = new int[] { 33, 3, 6, 12, 24, 48, 0 };

    protected int m_colorFlag = 1;

    private EState m_state = EState.KILLED;
    /// <summary>
    /// m_stateTimer holds the entry delay of the current state. m_stateTime advances only once that
    /// delay is over, so animations measure time from the end of the delay.
    /// </summary>
    private CTimer m_stateTimer = new CTimer();
    private CTime m_stateTime = new CTime();
    /// <summary>
    /// Scale captured when the current state was entered; it is the start point of that state's
    /// scale animations.
    /// </summary>
    private float m_stateScale = SCALE_UNSELECTED;
    private bool m_stateNextWaitAssert = true;

    private Vector3 m_positionDestination = Vector3.zero;

    private int m_specialExplosionChainCount = 1;
    private bool m_specialExplosionScoreEnabled = true;

    private CTimer m_hintTimer = new CTimer();
    private CTimer m_tutorialTimer = new CTimer();

    /// <summary>
    /// Per-block dim color, picked in Awake between light gray and 1.2 times it, used for game-over
    /// dimming and tutorial masking.
    /// </summary>
    private Color m_terminatedColor = TERMINATED_COLOR_MIN;

    //---------------------------------------------------------------------------//
    static readonly string[] s_colorNames =
        new string[]
        {
            "Blue",
            "Green",
            "Yellow",
            "Orange",
            "Red",
            "Violet"
        };

    static readonly Color[] s_spriteColors =
        new Color[]
        {
			DColor.BLUE,
			DColor.GREEN,
			DColor.YELLOW,
			DColor.ORANGE,
			DColor.RED,
			DColor.VIOLET
        };

    static readonly string[] s_spriteNameSuffixes =
        new string[]
        {
            string.Empty,
            "BonusMinus",
            "BonusPipe",
            "BonusSquare",
            "BonusPlus"
        };

    static readonly int[] s_spriteVariations =
        new int[]
        {
            SPRITE_VARIATION_COUNT_DEFAULT,
            SPRITE_VARIATION_COUNT_BONUS,
            SPRITE_VARIATION_COUNT_BONUS,
            SPRITE_VARIATION_COUNT_BONUS,
            SPRITE_VARIATION_COUNT_BONUS
        };

    static readonly Color TERMINATED_COLOR_MIN = DColor.GRAY_LIGHT;
    static readonly Color TERMINATED_COLOR_MAX = TERMINATED_COLOR_MIN * 1.2f;

    /// <summary>
    /// Indexed by type, then sprite variation; empty until ResourcesFind runs.
    /// </summary>
    static Sprite[][] s_sprites = new Sprite[TYPE_COUNT][];

    /// <summary>
    /// Set by Select. While it is true, each selected block with an active brush refreshes its
    /// brush sprite on update.
    /// </summary>
    public static bool s_selectionBrushesRefresh = false;

    //---------------------------------------------------------------------------//
    public static void ResourcesFind()
    {
        CGameManager gameManager = TManagerSingleton<CGameManager>.Get();
        CAtlas atlas = gameManager.AtlasGet();

        for (int type = 0; type < TYPE_COUNT; ++type)
        {
            int variationCount = s_spriteVariations[type];

            s_sprites[type] = new Sprite[variationCount];

            // A name is "Block" plus the 1-based variation and the type suffix: type 2, variation
            // 0 gives Block1BonusPipe.
            for (int variation = 0; variation < variationCount; ++variation)
                s_sprites[type][variation] = atlas.SpriteFind(string.Concat("Block", variation + 1, s_spriteNameSuffixes[type]));
        }
    }

    public void Spawn(int a_type, int a_color, Vector3 a_positionCurrent, Vector3 a_positionDestination, bool a_falling, float a_speed, float a_spawnEndZ)
    {
        // Resets flags, timers, bonus and speed, and restores the default type and color, so a
        // reused block starts clean before the new values apply.
        InfoReset();

        m_transform = transform;
        m_transform.position = a_positionCurrent;

        m_positionDestination = a_positionDestination;
        m_spawnEndZ = a_spawnEndZ;

        // Type is set first because ColorSet reads the sprite chosen for m_type and
        // m_spriteVariation.
        TypeSet(a_type);
        ColorSet(a_color);
        Activate();

        if (a_falling)
        {
            m_speed = a_speed;

            // A falling spawn enters SPAWNING at once with the wait assert off; any other spawn is
            // anchored immediately.
            StateSet(EState.SPAWNING, 0.0f, false);
        }
        else
            StateSet(EState.ANCHORED, 0.0f);
    }

    public static string ColorNameGet(int a_color)
    {
        return s_colorNames[a_color];
    }

    public string ColorNameGet()
    {
        return ColorNameGet(m_color);
    }

    public static Color SpriteColorGet(int a_color)
    {
        return s_spriteColors[a_color];
    }

    public Color SpriteColorGet()
    {
        return SpriteColorGet(m_color);
    }

    public bool ColorMatch(int a_colorFlag)
    {
        return (m_colorFlag & a_colorFlag) != COLOR_FLAG_NONE;
    }

    public int ColorGet()
    {
        return m_color;
    }

    public int ColorFlagGet()
    {
        return m_colorFlag;
    }

    public void ColorFlagClear()
    {
        m_colorFlag = COLOR_FLAG_NONE;
    }

    public int ColorMatchFlagGet()
    {
        return COLORS_MATCH[m_color];
    }

    public int ColorMatchFlagNextGet()
    {
        return COLORS_MATCH_NEXT[m_color];
    }

    public int ColorMatchFlagPreviousGet()
    {
        return COLORS_MATCH_PREVIOUS[m_color];
    }

    public void ColorSet(int a_color)
    {
        m_color = a_color;

        // One bit per color: COLOR_ORANGE (3) gives 8, the value ColorMatch tests.
        m_colorFlag = 1 << m_color;

        m_spriteRenderer.sprite = s_sprites[m_type][m_spriteVariation];
        m_spriteRenderer.color = s_spriteColors[m_color];
    }

    protected void TypeSet(int a_type)
    {
        m_type = a_type;

        // A new random variation is rolled on every type change, bounded by that type's variation
        // count.
        m_spriteVariation = Random.Range(0, s_spriteVariations[m_type]);

        m_spriteRenderer.sprite = s_sprites[m_type][m_spriteVariation];
        m_spriteRenderer.color = s_spriteColors[m_color];
    }

    public int TypeGet()
    {
        return m_type;
    }

    public void Relocate(Vector3 a_positionDestination)
    {
        Unselect();

        m_positionDestination = a_positionDestination;

        FlagClear();

        // Only anchored or already falling blocks start moving toward the new destination. In
        // other states the destination is only stored.
        if (m_state == EState.ANCHORED || m_state == EState.FALLING)
            StateSet(EState.FALLING, 0.0f);
    }

    public bool RelocatableIs()
    {
        // The three checks also read m_stateNext, so a block with a queued explosion already
        // counts as not relocatable.
        return !(PreExplodingIs() || ExplodingIs() || ExplodedIs());
    }

    public bool ExplodableIs()
    {
        return AnchoredIs() || PreExplodingIs();
    }

    public void Explode(float a_delay)
    {
        // The scale is set before StateSet so StateChangeHandle captures the selected scale as
        // m_stateScale, the start of the growth toward SCALE_EXPLOSION.
        ScaleSet(SCALE_SELECTED);
        m_flag = 0;

        StateSet(EState.EXPLODING_IN, a_delay);
    }

    public void SpecialPreExplode()
    {
        StateSet(EState.PRE_EXPLODING_SPECIAL, 0.0f);
    }

    public void SpecialExplode(int a_specialColor, int a_chainCount, float a_delay)
    {
        ScaleSet(SCALE_UNSELECTED);
        m_flag = 0;

        m_specialExplosionColor = a_specialColor;
        m_specialExplosionChainCount = a_chainCount;

        m_specialExplosionScoreEnabled = true;

        // Plain blocks fade toward the special color and vanish. Typed blocks take the normal
        // path, whose EXPLODING_OUT entry notifies the grid.
        if (m_type == TYPE_DEFAULT)
            StateSet(EState.EXPLODING_SPECIAL, a_delay);
        else
            StateSet(EState.EXPLODING_IN, a_delay);
    }

    public int SpecialExplosionChainCountGet()
    {
        return m_specialExplosionChainCount;
    }

    public void SpecialExplosionScoreDisable()
    {
        m_specialExplosionScoreEnabled = false;
    }

    public bool SpecialExplosionScoreEnabledIs()
    {
        return m_specialExplosionScoreEnabled;
    }

    public bool PreExplodingIs()
    {
        // A queued state counts too, so the block is reported between a StateChange and the next
        // update.
        return (m_state == EState.PRE_EXPLODING_SPECIAL) || (m_stateNext == EState.PRE_EXPLODING_SPECIAL);
    }

    public bool ExplodingIs()
    {
        return ((int)m_state >= (int)EState.EXPLODING_IN && (int)m_state <= (int)EState.EXPLODING_SPECIAL) ||
            ((int)m_stateNext >= (int)EState.EXPLODING_IN && (int)m_stateNext <= (int)EState.EXPLODING_SPECIAL);
    }

    public bool ExplodedIs()
    {
        return (m_state == EState.EXPLODED) || (m_stateNext == EState.EXPLODED);
    }

    public void BonusAttach(int a_bonusType, int a_bonusColor)
    {
        m_bonusType = a_bonusType;
        m_bonusColor = a_bonusColor;
    }

    private void BonusSwitch()
    {
        // TypeSet runs before ColorSet so the bonus sprite is picked first. Resetting m_bonusType
        // makes the next explosion a plain one.
        TypeSet(m_bonusType);
        ColorSet(m_bonusColor);

        m_bonusType = TYPE_DEFAULT;
    }

    public void Kill()
    {
        InfoReset();

        Deactivate();
        StateSet(EState.KILLED, 0.0f);
    }

    public void Recolor(int a_color)
    {
        m_colorPrevious = m_color;

        Unselect();

        FlagClear();

        m_color = a_color;
        m_colorFlag = 1 << m_color;

        // The change is queued, not applied, so RECOLORING starts in the next ExplicitUpdate and
        // the visible color swaps from m_colorPrevious during it.
        StateChange(EState.RECOLORING, 0.0f);
    }

    public void Terminate()
    {
        Unselect();

        FlagClear();

        StateChange(EState.TERMINATING, 0.0f);
    }

    public void Continue()
    {
        Unselect();

        FlagClear();

        StateChange(EState.CONTINUING, 0.0f);
    }

    public int FlagGet()
    {
        return m_flag;
    }

    public bool AliveIs()
    {
        return m_state != EState.KILLED;
    }

    public bool AnchoredIs()
    {
        // A block with any queued state is not anchored, so it cannot be selected or exploded
        // until the change is applied.
        return (m_state == EState.ANCHORED) && (m_stateNext == EState.NONE);
    }

    public bool SpawningIs()
    {
        return m_state == EState.SPAWNING;
    }

    public bool FallingIs()
    {
        return m_state == EState.FALLING;
    }

    public void Select(int a_color)
    {
        // Reads the count after this block joined the selection, giving a zero-based position. For
        // index 9, integer division by 8 gives part 1, a down group, so soundIndex 1 yields
        // BlockSelect07. Index 3 yields BlockSelect04.
        int index = m_grid.CellsSelectedCount() - 1;

        int part = Mathf.CeilToInt((float)(index / SOUND_SELECTION_COUNT));
        bool up = part % 2 == 0;

        int soundIndex = index % SOUND_SELECTION_COUNT;
        int soundIndexFinal = up ? soundIndex + 1 : SOUND_SELECTION_COUNT - soundIndex;

        string soundName = "BlockSelect0" + soundIndexFinal;

        AActor.SoundPlay(soundName, DVolume.HIGH, PositionGet());

        ScaleSet(SCALE_SELECTED);

        m_flag |= FLAG_SELECTED;

        ComboClear();

        Vector3 position = PositionGet();
        // The brush sits one unit deeper in z than the block.
        position.z += 1;

        m_selectionBrush.Select(this, a_color, position);
        s_selectionBrushesRefresh = true;
    }

    public void Unselect()
    {
        ScaleSet(SCALE_UNSELECTED);
        m_flag &= ~FLAG_SELECTED;

        m_selectionBrush.Deactivate();
    }

    public bool SelectedIs()
    {
        return (m_flag & FLAG_SELECTED) != FLAG_NONE;
    }

    public bool SelectableIs()
    {
        // Tutorial-masked blocks cannot be picked even when anchored.
        return AnchoredIs() && !SelectedIs() && !TutorialMaskedIs();
    }

    public void ComboSearch()
    {
        m_flag |= FLAG_COMBO_SEARCHED;
    }

    public bool ComboSearchedIs()
    {
        return (m_flag & FLAG_COMBO_SEARCHED) != FLAG_NONE;
    }

    public void ComboUnsearch()
    {
        m_flag &= ~FLAG_COMBO_SEARCHED;
    }

    public void ComboClear()
    {
        ComboUnsearch();
    }

    public void Hint()
    {
        m_flag |= FLAG_HINT;
    }

    public bool HintIs()
    {
        return (m_flag & FLAG_HINT) != FLAG_NONE;
    }

    public void HintHighlight()
    {
        m_hintTimer.Start(HINT_DURATION);
    }

    public void Unhint()
    {
        m_flag &= ~FLAG_HINT;
        m_hintTimer.Clear();
    }

    public void TutorialMask()
    {
        // The fade restarts only on a real change, so repeated calls do not reset a running fade.
        if(!TutorialMaskedIs())
        {
            m_flag |= FLAG_TUTORIAL_MASK;
            m_tutorialTimer.Start(TUTORIAL_MASK_DURATION);
        }
    }

    public bool TutorialMaskedIs()
    {
        return (m_flag & FLAG_TUTORIAL_MASK) != FLAG_NONE;
    }

    public void TutorialUnmask()
    {
        if(TutorialMaskedIs())
        {
            m_flag &= ~FLAG_TUTORIAL_MASK;
            m_tutorialTimer.Start(TUTORIAL_MASK_DURATION);
        }
    }

    public void FlagClear()
    {
        m_flag = 0;
    }

    public bool StateCheck(EState a_state)
    {
        return m_state == a_state;
    }

    public float SpeedGet()
    {
        return m_speed;
    }

    public void CollisionHandle(float a_distanceZ, float a_speed)
    {
        // Only a block still moving down through spawning or falling is adjusted.
        if (m_speed <= 0.0f || (!SpawningIs() && !FallingIs()))
            return;

        Vector3 positionDelta = m_transform.position;

        if(FallingIs())
            positionDelta.y += a_distanceZ;
        
        // Shifts the block by a_distanceZ in z, and also in y while falling to keep the diagonal
        // path.
        positionDelta.z += a_distanceZ;

        m_transform.position = positionDelta;

        // A non-negative a_speed caps the speed; a negative one leaves it unchanged.
        if (a_speed >= 0.0f && m_speed > a_speed)
            m_speed = a_speed;
    }

    private void InfoReset()
    {
        // The grid is fetched on each reset. Unselect below needs the brush built in Awake, so
        // Awake must already have run.
        m_grid = TSingleton<CGrid>.Get();

        m_transform = transform;
        m_transform.position = Vector3.zero;

        m_positionDestination = Vector3.zero;

        m_flag = 0;

        m_stateTimer.Clear();

        m_bonusType = TYPE_DEFAULT;

        m_speed = 0.0f;

        m_rebounding = false;

        m_specialExplosionColor = 0;
        m_specialExplosionChainCount = 1;

        m_specialExplosionScoreEnabled = true;

        m_hintTimer.Clear();

        TypeSet(TYPE_DEFAULT);
        ColorSet(COLOR_BLUE);

        Unselect();

        Show();
    }

    protected override void Awake()
    {
        base.Awake();

        // Each block gets its own dim shade, so a terminated grid does not look uniform.
        float terminatedColorStep = Random.Range(0.0f, 1.0f);

        m_terminatedColor = Color.Lerp(TERMINATED_COLOR_MIN, TERMINATED_COLOR_MAX, terminatedColorStep);

        m_spriteRenderer.sortingLayerName = "Sprites";
        m_spriteRenderer.sortingOrder = (int)DSprite.EOrder.GRID;

        // Each block owns a brush parented to the grid transform, hidden until Select.
        m_selectionBrush = AManager.Instantiate<CBrush>(TManagerSingleton<CGameManager>.Get().m_spritePrefab, TSingleton<CGrid>.Get().TransformGet(), m_transform.position);
        m_selectionBrush.Deactivate();
    }

    public override void ExplicitUpdate()
    {
        // Fixed step per call; all motion below uses it.
        float delta = CTime.UPDATE_DURATION;

        // Queued states are applied first, so the switch below animates the state just entered.
        StateChangeHandle();

        // The rebound runs in any state except spawning and falling, so it continues while the
        // block is anchored or selected.
        if( m_rebounding &&
            m_state != EState.SPAWNING &&
            m_state != EState.FALLING)
        {
            Vector3 position = m_transform.position;

            if(m_speed > 0.0f)
            {
                if(position.y <= m_positionDestination.y)
                {
                    // Contact with the destination reverses the speed. From speed 10 the result is
                    // -1.2, beyond -0.66, so the block bounces up until acceleration turns it
                    // back. From speed 5 it would be -0.6, and the block settles.
                    m_speed = -m_speed * REBOUND_DAMPING;

                    if(m_speed >= -REBOUND_SPEED_MIN)
                    {
                        m_speed = 0.0f;
                        m_transform.position = m_positionDestination;

                        m_rebounding = false;
                    }
                }
            }

            if(m_rebounding)
            {
                // Negative speed moves the block up and back in z. A position at or below the
                // destination is clamped to it.
                position.y -= m_speed * delta;
                position.z -= m_speed * delta;

                if(position.y <= m_positionDestination.y)
                    m_transform.position = m_positionDestination;
                else
                    m_transform.position = position;

                m_speed += ACCELERATION;
            }
        }

        if(s_selectionBrushesRefresh && m_selectionBrush.ActivatedIs() && SelectedIs())
            m_selectionBrush.SpriteRefresh();

        if(!m_hintTimer.OverIs())
        {
            // The white glow weakens as the hint timer runs out.
            float hintFactorStep = 1.0f - CMath.Normalize(m_hintTimer.Get(), HINT_DURATION);
            float hintFactor = CMath.Interpolate(hintFactorStep, 0.0f, 0.5f, 2);

            m_spriteRenderer.color = Color.Lerp(SpriteColorGet(), Color.white, hintFactor);
        }
        else
            m_spriteRenderer.color = SpriteColorGet();

        m_hintTimer.Update();

        // When no hint flag is set, the tutorial fade replaces the hint color. State cases further
        // down can still override the color.
        if(!HintIs())
        {
            float tutorialStep = 1.0f - CMath.Normalize(m_tutorialTimer.Get(), TUTORIAL_MASK_DURATION);
            m_tutorialTimer.Update();

            if(TutorialMaskedIs())
                m_spriteRenderer.color = Color.Lerp(SpriteColorGet(), m_terminatedColor, tutorialStep);
            else
                m_spriteRenderer.color = Color.Lerp(m_terminatedColor, SpriteColorGet(), tutorialStep);
        }

        switch (m_state)
        {
            case EState.SPAWNING:
            {
                Vector3 position = m_transform.position;
                position.z -= m_speed * delta;
                m_transform.position = position;

                // Speed grows by ACCELERATION each update, not scaled by the step duration.
                m_speed += ACCELERATION;

                // Overshoot past m_spawnEndZ is moved into y. With spawnEndZ 0 and z -0.3, the
                // block drops 0.3 in y and keeps z -0.3, matching the diagonal fall it enters.
                if(position.z <= m_spawnEndZ)
                {
                    float offsetZ = m_spawnEndZ - position.z;

                    position.y -= offsetZ;
                    position.z = m_spawnEndZ - offsetZ;

                    m_transform.position = position;
                    StateChange(EState.FALLING, 0.0f);
                    return;
                }
            }
            break;

            case EState.FALLING:
            {
                Vector3 position = m_transform.position;
                position.y -= m_speed * delta;
                position.z -= m_speed * delta;

                m_transform.position = position;

                m_speed += ACCELERATION;

                // Reaching or passing the destination height snaps the block into place. The speed
                // is kept so entering ANCHORED can start a rebound.
                if(m_transform.position.y - m_positionDestination.y <= 0.0f)
                {
                    m_transform.position = m_positionDestination;

                    StateChange(EState.ANCHORED, 0.0f);
                    return;
                }
            }
            break;

            case EState.EXPLODING_IN:
            {
                if(m_stateTimer.OverIs())
                {
                    if(m_stateTime.LowerIs(EXPLOSION_IN_DURATION))
                    {
                        float step = CMath.Normalize(m_stateTime.Get(), EXPLOSION_IN_DURATION);
                        float scale = CMath.Interpolate(step, m_stateScale, SCALE_EXPLOSION);

                        ScaleSet(scale);
                    }
                    else
                    {
                        ScaleSet(SCALE_EXPLOSION);

                        StateChange(EState.EXPLODING_OUT, 0.0f);
                        return;
                    }
                }
            }
            break;

            case EState.EXPLODING_OUT:
            {
                if(m_stateTimer.OverIs())
                {
                    // A block carrying a bonus shrinks faster, 0.12 s instead of 0.28 s, before
                    // turning into its bonus.
                    float duration = m_bonusType == TYPE_DEFAULT ? EXPLOSION_OUT_DURATION : EXPLOSION_OUT_BONUS_DURATION;

                    if(m_stateTime.LowerIs(duration))
                    {
                        float step = CMath.Normalize(m_stateTime.Get(), duration);
                        // Shrinks to 2% of the entry scale, then jumps to zero when the time is
                        // up.
                        float scale = CMath.Interpolate(step, m_stateScale, m_stateScale * 0.02f);

                        ScaleSet(scale);
                    }
                    else
                    {
                        ScaleSet(0.0f);

                        if(m_bonusType == TYPE_DEFAULT)
                            StateChange(EState.EXPLODED, 0.0f);
                        else
                            StateChange(EState.EXPLODING_BONUS, 0.0f);
                        return;
                    }
                }
            }
            break;

            case EState.EXPLODING_BONUS:
            {
                if(m_stateTime.LowerIs(EXPLOSION_OUT_BONUS_DURATION))
                {
                    float step = CMath.Normalize(m_stateTime.Get(), EXPLOSION_OUT_BONUS_DURATION);
                    float scale = CMath.Interpolate(step, 0.0f, SCALE_UNSELECTED);

                    ScaleSet(scale);
                }
                else
                {
                    Unselect();

                    StateChange(EState.ANCHORED, 0.0f);
                    return;
                }
            }
            break;

            case EState.EXPLODING_SPECIAL:
            {
                if(m_stateTimer.OverIs())
                {
                    if(m_stateTime.LowerIs(EXPLOSION_SPECIAL_DURATION))
                    {
                        float step = CMath.Normalize(m_stateTime.Get(), EXPLOSION_SPECIAL_DURATION);
                        float scale = CMath.Interpolate(step, m_stateScale, m_stateScale * 0.02f);

                        ScaleSet(scale);

                        // The color reaches the special color at one third of the duration,
                        // because Color.Lerp clamps its factor at 1.
                        m_spriteRenderer.color = Color.Lerp(SpriteColorGet(m_color), SpriteColorGet(m_specialExplosionColor), step * 3.0f);
                    }
                    else
                    {
                        ScaleSet(0.0f);

                        StateChange(EState.EXPLODED, 0.0f);
                        return;
                    }
                }
            }
            break;

            case EState.RECOLORING:
            {
                if(m_stateTime.LowerIs(RECOLORING_DURATION))
                {
                    float step = CMath.Normalize(m_stateTime.Get(), RECOLORING_DURATION);

                    int color = m_colorPrevious;
                    float scale;

                    // The boolean result decides when the shown color switches from the previous
                    // color to the new one while the scale animates.
                    if(CMath.Interpolate(step, 1.0f, 0.0f, SCALE_UNSELECTED, out scale))
                        color = m_color;

                    m_spriteRenderer.color = SpriteColorGet(color);
                    ScaleSet(scale);
                }
                else
                {
                    Unselect();

                    StateChange(EState.ANCHORED, 0.0f);
                    return;
                }
            }
            break;

            case EState.TERMINATING:
            {
                if(m_stateTime.LowerIs(TERMINATING_DURATION))
                {
                    float step = CMath.Normalize(m_stateTime.Get(), TERMINATING_DURATION);
                    m_spriteRenderer.color = Color.Lerp(SpriteColorGet(), m_terminatedColor, step);
                }
                else
                {
                    m_spriteRenderer.color = m_terminatedColor;

                    StateChange(EState.TERMINATED, 0.0f);
                    return;
                }
            }
            break;

            case EState.TERMINATED:
            {
                m_spriteRenderer.color = m_terminatedColor;
            }
            break;

            case EState.CONTINUING:
            {
                if(m_stateTime.LowerIs(CONTINUING_DURATION))
                {
                    float step = CMath.Normalize(m_stateTime.Get(), CONTINUING_DURATION);
                    m_spriteRenderer.color = Color.Lerp(m_terminatedColor, SpriteColorGet(), step);
                }
                else
                {
                    m_spriteRenderer.color = SpriteColorGet();

                    StateChange(EState.ANCHORED, 0.0f);
                    return;
                }
            }
            break;
        }

        // State time advances only after the entry delay, and the timer itself updates after this
        // check.
        if(m_stateTimer.OverIs())
            m_stateTime.Update();

        m_stateTimer.Update();
    }

    private void StateChange(EState a_state, float a_waitDuration)
    {
        StateChange(a_state, a_waitDuration, true);
    }

    private void StateChange(EState a_state, float a_waitDuration, bool a_waitAssert)
    {
        m_stateNext = a_state;
        m_stateNextWaitDuration = a_waitDuration;
        m_stateNextWaitAssert = a_waitAssert;
    }

    private void StateSet(EState a_state, float a_waitDuration)
    {
        StateSet(a_state, a_waitDuration, true);
    }

    private void StateSet(EState a_state, float a_waitDuration, bool a_assert)
    {
        StateChange(a_state, a_waitDuration, a_assert);
        StateChangeHandle();
    }

    private void StateChangeHandle()
    {
        if(m_stateNext != EState.NONE)
        {
            m_state = m_stateNext;

            // The new state's delay starts here; its elapsed time and start scale are reset for
            // its animation.
            m_stateTimer.Start(m_stateNextWaitDuration, m_stateNextWaitAssert);
            m_stateTime.Clear();

            m_stateScale = ScaleGet();

            m_stateNext = EState.NONE;
            m_stateNextWaitDuration = 0.0f;
            
            switch (m_state)
            {
                case EState.SPAWNING:
                case EState.FALLING:
                {
                    m_rebounding = false;
                }
                break;

                case EState.ANCHORED:
                {
                    // A block that arrives with speed starts rebounding. One anchored directly at
                    // spawn has zero speed and stays still.
                    m_rebounding = m_speed != 0.0f;
                }
                break;

                case EState.EXPLODING_OUT:
                {
                    Unselect();

                    // Only typed blocks tell the grid, at the moment they start shrinking.
                    if(m_type != TYPE_DEFAULT)
                        m_grid.BlockSpecialExplosionNotify(this);
                }
                break;

                case EState.EXPLODING_BONUS:
                {
                    BonusSwitch();
                }
                break;

                case EState.EXPLODED:
                {
                    // Every finished explosion asks the grid to relocate its blocks.
                    m_grid.Relocate();
                }
                break;
            }
        }
    }
}
