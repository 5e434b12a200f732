// Stand-in for the NGUI interface library: UIRoot, the top object of an interface hierarchy.
// Sizes are kept in world units equal to pixels, so the root scales nothing.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
