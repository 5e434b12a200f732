// Stand-in for the NGUI interface library: UIWidget, the base of every drawn element.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    Color mColor = Color.white;
    int mWidth = 100;
    int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
    }

    // Bottom-left, top-left, top-right, bottom-right, around a centred pivot, in world units
    // (the size in pixels times the object's lossy scale).
    public Vector3[] worldCorners
    {
        get
        {
            Transform t = transform;
            Vector3 p = t.position;
            Vector3 s = t.lossyScale;
            float hw = mWidth * 0.5f * s.x;
            float hh = mHeight * 0.5f * s.y;
            return new Vector3[]
            {
                new Vector3(p.x - hw, p.y - hh, p.z),
                new Vector3(p.x - hw, p.y + hh, p.z),
                new Vector3(p.x + hw, p.y + hh, p.z),
                new Vector3(p.x + hw, p.y - hh, p.z),
            };
        }
    }
}
