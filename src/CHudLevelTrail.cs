/*
 * Stretches a trail sprite to a requested world length. It stays hidden at zero scale until the
 * first Resize.
 */
using UnityEngine;

public class CHudLevelTrail : CSprite
{
    #region ATTRIBUTES
    private const float TEXTURE_WIDTH = 4.0f;
    #endregion

    #region PROPERTIES
    #endregion

    #region CONTRUCTORS
    public CHudLevelTrail()
    {

    }
    #endregion

    #region EVENTS
    protected override void Awake()
    {
        base.Awake();

        ScaleSet(0.0f);
        Hide();
    }

    public void Resize(float a_length)
    {
        Show();

        Vector3 l_scale = Vector3.one;
        // The texture is 4 units wide, so a length of 4.65 gives an x scale of 1.1625.
        l_scale.x = a_length / TEXTURE_WIDTH;
        ScaleSet(l_scale);
    }
    #endregion
}
