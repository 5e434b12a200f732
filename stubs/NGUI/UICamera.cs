// Stand-in for the NGUI interface library: UICamera, the camera that turns touches into interface events.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    Camera mCam;

    public Camera cachedCamera
    {
        get
        {
            if (mCam == null)
            {
                mCam = GetComponent<Camera>();
            }
            return mCam;
        }
    }

    // Host entry for the player's `tap PATH`: a touch pressed and released on the target without moving.
    // Only an object active in the hierarchy with an enabled collider takes it, and only when no
    // collider of a panel drawn above covers it (see Covered).
    public static bool Tap(GameObject target)
    {
        if (target == null || !target.activeInHierarchy)
        {
            return false;
        }
        Collider collider = target.GetComponent<Collider>();
        if (collider == null || !collider.enabled || Covered(target))
        {
            return false;
        }
        target.SendMessage("OnPress", true);
        target.SendMessage("OnPress", false);
        target.SendMessage("OnClick");
        return true;
    }

    // The touch would hit another collider first: an enabled collider, active in the hierarchy, whose
    // panel (the nearest UIPanel from its object up) has a greater depth than the target's panel, and
    // whose widget rectangle (UIWidget.worldCorners) contains the target's world position, as a popup's
    // full-screen Overlay does for everything under the popup.
    static bool Covered(GameObject target)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(target);
        if (panel == null)
        {
            return false;
        }
        Vector3 position = target.transform.position;
        foreach (Collider collider in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
        {
            if (!collider.enabled)
            {
                continue;
            }
            UIPanel above = NGUITools.FindInParents<UIPanel>(collider.gameObject);
            UIWidget widget = collider.GetComponent<UIWidget>();
            if (above == null || above.depth <= panel.depth || widget == null)
            {
                continue;
            }
            Vector3[] corners = widget.worldCorners;
            if (position.x >= corners[0].x && position.x <= corners[2].x && position.y >= corners[0].y && position.y <= corners[2].y)
            {
                return true;
            }
        }
        return false;
    }
}
