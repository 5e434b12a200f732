/*
 * Holds the game's fixed palette as static Color32 values with red, green, blue and alpha bytes
 * from 0 to 255, all fully opaque. The leading zeros are plain decimal, since C# has no octal
 * literals, so 012 is twelve. VIOLET_TIME has the same components as VIOLET.
 */
using UnityEngine;

public class DColor
{
    public static readonly Color32 BLUE             = new Color32(012, 123, 194, 255);
    public static readonly Color32 GREEN            = new Color32(072, 201, 014, 255);
    public static readonly Color32 YELLOW           = new Color32(255, 218, 014, 255);
    public static readonly Color32 ORANGE           = new Color32(255, 135, 031, 255);
    public static readonly Color32 RED              = new Color32(255, 041, 056, 255);
    public static readonly Color32 VIOLET           = new Color32(119, 026, 167, 255);

    public static readonly Color32 GRAY_LIGHT       = new Color32(184, 184, 184, 255);
    public static readonly Color32 GRAY             = new Color32(127, 127, 127, 255);
    public static readonly Color32 FACEBOOK         = new Color32(057, 099, 180, 255);

    // GUI
    public static readonly Color32 BUTTON_DISABLED  = new Color32(207, 207, 207, 255);

    // LEADERBOARD
    public static readonly Color32 VIOLET_LEADERBOARD = new Color32(154, 087, 189, 255);

    // TIME
    public static readonly Color32 VIOLET_TIME      = new Color32(119, 026, 167, 255);
    public static readonly Color32 GRAY_TIME        = new Color32(217, 217, 217, 255);
}
