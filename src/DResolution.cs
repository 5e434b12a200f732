/// <summary>
/// Maps each resolution type to a name and a UI scale by using the enum value as an array index.
/// For example, UD gives index 1, which yields "UD" and 0.5.
/// </summary>
public class DResolution
{
    private static readonly string[] NAMES =
    {
        "HD",
        "UD"
    };

    private static readonly float[] UI_RATIOS =
    {
        1.0f,
        0.5f
    };

    public const int HEIGHT_LOW_MIN = 512;
    public const int HEIGHT_HD_MAX = 1024;
    public const int SYSTEM_MEMORY_UD_MIN = 500;

    /// <summary>
    /// The NAMES and UI_RATIOS arrays must stay in the same order as these members.
    /// </summary>
    public enum EType
    {
        HD = 0,
        UD
    }

    public static string NameGet(EType a_resolution)
    {
        return NAMES[(int)a_resolution];
    }

    public static float UiRatioGet(EType a_resolution)
    {
        return UI_RATIOS[(int)a_resolution];
    }
}
