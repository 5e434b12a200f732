/*
 * Adds generic factory helpers to the actor base. A prefab is cloned at a position, given a new
 * component of type T, named after that type and optionally parented. Null is returned when the
 * clone is not a Transform with a GameObject.
 */
using UnityEngine;


public class AManager : AActor
{
// INTERFACE
//==============================================================================
    //PUBLIC


    public static T Instantiate<T>(Transform a_prefab, Transform a_parent, Vector3 a_position) 
        where T : MonoBehaviour
    {
        // The "as" cast yields null if the clone is not a Transform, and the check below catches
        // that case.
        Transform   transform   = Instantiate(a_prefab, a_position, Quaternion.identity) as Transform;
        if ((transform) && (transform.gameObject))
        {
            transform.gameObject.AddComponent<T>();

            T subsystem = transform.GetComponent<T>();
            // A component's name is its GameObject's name, so this renames the clone to T's type
            // name.
            subsystem.name = subsystem.GetType().ToString();
            if (a_parent != null)
            {
                // Parenting happens after placement, and Unity keeps the world position when
                // parent is assigned this way.
                subsystem.transform.parent = a_parent;
            }

            return subsystem;
        }
        else
        {
            return null;
        }
    }
    public static T Instantiate<T>(Transform a_prefab, Transform a_parent) where T : MonoBehaviour
    {
        return Instantiate<T>(a_prefab, a_parent, Vector3.zero);
    }
}
