/// <summary>
/// Wraps static calls into a Java activity class through Unity's Android bridge, creating one
/// AndroidJavaClass handle on first use and caching it in a static field shared by every helper.
/// Each helper fetches the handle, then forwards the method name and arguments to CallStatic, with
/// null or false as fallback results for the typed getters.
/// </summary>
public class CAndroid
{
    private const string ACTIVITY_CLASS = "com.calvivan.ActivityGoogle";
    //-------------------------------------------------
    private static UnityEngine.AndroidJavaClass s_class = null;

    //-------------------------------------------------
    private static UnityEngine.AndroidJavaClass ClassGet()
    {
        // The handle is built once and reused; if construction throws, s_class stays null and the
        // next call tries again.
        if (s_class == null) s_class = new UnityEngine.AndroidJavaClass(ACTIVITY_CLASS);
        return s_class;
    }

    //-------------------------------------------------
    public static void Call(string a_name)
    {
        if (ClassGet() != null)
        {
            ClassGet().CallStatic(a_name);
        }
    }

    //-------------------------------------------------
    public static void Call(string a_name, params object[] a_arguments)
    {
        if (ClassGet() != null)
        {
            ClassGet().CallStatic(a_name, a_arguments);
        }
    }

    //-------------------------------------------------
    public static string StringGet(string a_name, params object[] a_arguments)
    {
        if (ClassGet() != null) return ClassGet().CallStatic<string>(a_name, a_arguments);
        return null;
    }

    //-------------------------------------------------
    public static bool BooleanGet(string a_name)
    {
        if (ClassGet() != null) return ClassGet().CallStatic<bool>(a_name);
        return false;
    }
}
