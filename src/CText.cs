/*
 * Actor that wraps a TextMesh. It caches the mesh and its renderer in Awake, colors the text
 * through the renderer's material, and sets caption, anchor and alignment.
 */
using UnityEngine;

public class CText : AActor
{
    protected TextMesh m_mesh = null;
    protected Renderer m_renderer = null;

    protected override void Awake()
    {
        base.Awake();

        m_mesh = this.GetComponent<TextMesh>();
        m_renderer = m_mesh.renderer;
    }

    public Color ColorGet()
    {
        return m_renderer.material.color;
    }

    public virtual void ColorSet(Color a_color)
    {
        m_renderer.material.color = a_color;
    }

    public virtual void ColorAlphaSet(float a_alpha)
    {
        // Keeps RGB and replaces only alpha.
        Color color = ColorGet();
        color.a = a_alpha;
        ColorSet(color);
    }

    public virtual void CaptionSet(string a_caption)
    {
        // Skips the assignment when the text is unchanged.
        if (string.Compare(m_mesh.text, a_caption) != 0)
        {
            m_mesh.text = a_caption;
        }
    }

    public virtual void AnchorSet(TextAnchor a_anchor)
    {
        m_mesh.anchor = a_anchor;
    }

    public virtual void AlignmentSet(TextAlignment a_alignment)
    {
        m_mesh.alignment = a_alignment;
    }
}
