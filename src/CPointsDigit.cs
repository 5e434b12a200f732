/*
 * One score digit made of two stacked sprites: a tinted background and a foreground drawn one
 * order above it. ResourcesFind fills static tables of ten sprites each from the game atlas and
 * must run before Set. Awake creates both child sprites and leaves the digit deactivated.
 */
using UnityEngine;

public class CPointsDigit : AActor
{
    private const int COUNT = 10;

    public const float WIDTH = 0.38f;
    /// <summary>
    /// Half of WIDTH. CPoints uses it to center two-digit numbers.
    /// </summary>
    public const float WIDTH_HALF = 0.19f;

    private static Sprite[] s_spritesBackground = new Sprite[COUNT];
    private static Sprite[] s_spritesForeground = new Sprite[COUNT];

    private CSprite m_foreground;
    private CSprite m_background;
    
    public static void ResourcesFind()
    {
        CGameManager gameManager = CGameManager.Get();
        CAtlas atlas = gameManager.AtlasGet();

        for (int digitIdx = 0; digitIdx < COUNT; ++digitIdx)
        {
            // Digit 3, for example, uses "PointsBkg3" and "Points3".
            s_spritesBackground[digitIdx] = atlas.SpriteFind("PointsBkg" + digitIdx);     
            s_spritesForeground[digitIdx] = atlas.SpriteFind("Points" + digitIdx);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        CGameManager gameManager = CGameManager.Get();
        m_background = AManager.Instantiate<CSprite>(gameManager.m_spritePrefab, m_transform, m_transform.position);
        m_foreground = AManager.Instantiate<CSprite>(gameManager.m_spritePrefab, m_transform, m_transform.position);

        Deactivate();
    }

    public void Set(Vector3 a_position, int a_digit, Color a_color, int a_order)
    {
        m_transform.position = a_position;
        // a_digit must be 0 to 9 to index the tables.
        m_background.SpriteSet(s_spritesBackground[a_digit]);
        m_foreground.SpriteSet(s_spritesForeground[a_digit]);
        m_background.OrderSet(a_order);
        // One order above the background, so the foreground draws on top.
        m_foreground.OrderSet(a_order + 1);
        // Only the background is tinted; the foreground keeps its own colors.
        m_background.ColorSet(a_color);
    }

    public void AlphaSet(float a_alpha)
    {
        m_background.AlphaSet(a_alpha);
        m_foreground.AlphaSet(a_alpha);
    }
}
