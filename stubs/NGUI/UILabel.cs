// Stand-in for the NGUI interface library: UILabel, a widget showing a text.
public class UILabel : UIWidget
{
    string mText = "";
    int mFontSize = 16;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }
}
