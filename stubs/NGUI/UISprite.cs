// Stand-in for the NGUI interface library: UISprite, a widget showing a sprite of an atlas by name.
public class UISprite : UIWidget
{
    string mSpriteName;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }
}
