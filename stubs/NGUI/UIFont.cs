// Stand-in for the NGUI interface library: UIFont, a bitmap font that may hand on to a replacement font.
using UnityEngine;

public class UIFont : MonoBehaviour
{
    UIFont mReplacement;

    public UIFont replacement
    {
        get { return mReplacement; }
        set
        {
            UIFont rep = value;
            if (rep == this)
            {
                rep = null;
            }
            if (rep != null && rep.replacement == this)
            {
                rep.replacement = null;
            }
            mReplacement = rep;
        }
    }
}
