// Stand-in for the NGUI interface library: UI2DSprite, a widget showing an engine sprite.
using UnityEngine;

public class UI2DSprite : UIWidget
{
    Sprite mSprite;

    public Sprite sprite2D
    {
        get { return mSprite; }
        set { mSprite = value; }
    }
}
