// Stand-in for the NGUI interface library: UIPanel, a group of widgets drawn at one depth.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    int mDepth;

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }
}
