//-------------------------------------------------
using UnityEngine;

//-------------------------------------------------
public class CDebugConsole : MonoBehaviour
{
}
