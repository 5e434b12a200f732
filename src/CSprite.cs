using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class CSprite : AActor
{
    protected SpriteRenderer m_spriteRenderer;

    private Sprite m_sprite;
    private Color m_color = Color.white;
    private float m_alpha = 1.0f;

    // SPRITE -------------------------------------------------
    public static Sprite ResourceLoad(string a_name)
    {
        return Resources.Load<Sprite>("Sprites/" + CApplication.ResolutionNameGet() + "/" + a_name);
    }

    public void SpriteLoad(string a_name)
    {
        m_sprite = ResourceLoad(a_name);
        RendererRefresh();
    }

    public void SpriteSet(CAtlas a_atlas, string a_name)
    {
        m_sprite = a_atlas.SpriteFind(a_name);
        RendererRefresh();
    }

    public void SpriteSet(Sprite a_sprite)
    {
        m_sprite = a_sprite;
        RendererRefresh();
    }

    public void OrderSet(int a_order)
    {
        m_spriteRenderer.sortingOrder = a_order;
    }

    public void ColorSet(Color a_color)
    {
        m_color = a_color;
        RendererRefresh();
    }

    public void AlphaSet(float a_alpha)
    {
        m_alpha = a_alpha;
        RendererRefresh();
    }

    public void Rotate(int a_angle)
    {
        m_transform.eulerAngles = Vector3.forward * a_angle;
    }

    private void RendererRefresh()
    {
        Color color = m_color;
        color.a *= m_alpha;

        m_spriteRenderer.sprite = m_sprite;
        m_spriteRenderer.color = color;
    }

    protected override void Awake()
    {
        base.Awake();

        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_spriteRenderer.sortingLayerName = "Sprites";
    }
}
