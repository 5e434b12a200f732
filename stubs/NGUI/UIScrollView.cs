// Stand-in for the NGUI interface library: UIScrollView, a view whose content is dragged sideways.
// The content is the scroll view's own transform; ResetPosition puts it back where it started.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    Vector3 mStart;
    bool mStartSet;

    void Awake()
    {
        StartRemember();
    }

    public void ResetPosition()
    {
        StartRemember();
        transform.localPosition = mStart;
    }

    void StartRemember()
    {
        if (!mStartSet)
        {
            mStart = transform.localPosition;
            mStartSet = true;
        }
    }

    // Host entry for the player's `drag PATH DX`: the target is the scroll view or an object inside it.
    // Like a touch pressed on the target and dragged by dx: an enabled collider on the target gets
    // OnPress(true), OnDrag(delta) and OnPress(false) (no OnClick, the touch moved); the scroll view's
    // content moves by dx. False when the target is inactive or is in no scroll view.
    public static bool Drag(GameObject target, float dx)
    {
        if (target == null || !target.activeInHierarchy)
        {
            return false;
        }
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(target);
        if (view == null)
        {
            return false;
        }
        Collider collider = target.GetComponent<Collider>();
        bool touched = collider != null && collider.enabled;
        if (touched)
        {
            target.SendMessage("OnPress", true);
        }
        view.StartRemember();
        Transform t = view.transform;
        Vector3 p = t.localPosition;
        p.x += dx;
        t.localPosition = p;
        if (touched)
        {
            target.SendMessage("OnDrag", new Vector2(dx, 0f));
            target.SendMessage("OnPress", false);
        }
        return true;
    }
}
