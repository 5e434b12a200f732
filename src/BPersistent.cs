/*
 * Keeps its GameObject alive across scene loads by marking it in Awake.
 */
using UnityEngine;


public class BPersistent : MonoBehaviour
{
// INTERFACE
//==============================================================================
    //PROTECTED
    

    protected void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }
}
