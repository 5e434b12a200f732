// Stand-in for the phone's Java side as a whole: makes the activity plug-in and java/util/Locale stand-ins reachable
// through the engine's AndroidJavaClass. The player calls Register with the activity class name CAndroid uses.
using UnityEngine;

public static class AndroidStandIn
{
    public static void Register(string activityClassName)
    {
        AndroidJavaRuntime.ClassRegister(activityClassName, typeof(AndroidActivity));
        AndroidJavaRuntime.ClassRegister("java/util/Locale", typeof(JavaLocale));
    }
}
