/*
 * The sprites of one texture atlas, for the resolution the application runs at. AtlasLoad reads
 * every sprite of Atlases/<resolution>/<folder>/<name> from Resources, and SpriteFind returns one
 * of them by its name, or null when the atlas has no sprite of that name.
 */
using UnityEngine;


public class CAtlas
{
    private const string PATH_ROOT = "Atlases/";

    private Sprite[] m_sprites = null;

    public CAtlas()
    {
    }

    public void AtlasLoad(string a_folder, string a_name)
    {
        string path = PATH_ROOT + CApplication.ResolutionNameGet() + "/" + a_folder + "/" + a_name;

        m_sprites = Resources.LoadAll<Sprite>(path);
    }

    public Sprite SpriteFind(string a_name)
    {
        if (m_sprites != null)
        {
            for (int i = 0; i < m_sprites.Length; i++)
            {
                if (m_sprites[i] != null && a_name.CompareTo(m_sprites[i].name) == 0)
                {
                    return m_sprites[i];
                }
            }
        }

        return null;
    }
}
