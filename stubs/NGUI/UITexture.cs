// Stand-in for the NGUI interface library: UITexture, a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIWidget
{
    Texture2D mTexture;

    public Texture2D mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}
