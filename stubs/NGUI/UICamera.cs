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
    // Only an object active in the hierarchy with an enabled collider takes it.
    public static bool Tap(GameObject target)
    {
        if (target == null || !target.activeInHierarchy)
        {
            return false;
        }
        Collider collider = target.GetComponent<Collider>();
        if (collider == null || !collider.enabled)
        {
            return false;
        }
        target.SendMessage("OnPress", true);
        target.SendMessage("OnPress", false);
        target.SendMessage("OnClick");
        return true;
    }
}
