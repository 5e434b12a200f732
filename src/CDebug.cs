using UnityEngine;
using System.Diagnostics;

//-------------------------------------------------
public class CDebug
{
    //-------------------------------------------------
    [Conditional("UNITY_EDITOR")]
    public static void Assert( bool a_condition )
    {
    }
}
