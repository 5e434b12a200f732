// Stand-in for the NGUI interface library: UIAtlas, a sprite atlas that may hand on to a replacement atlas.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    UIAtlas mReplacement;

    public UIAtlas replacement
    {
        get { return mReplacement; }
        set
        {
            UIAtlas rep = value;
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
