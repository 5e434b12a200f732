/*
 * The game camera's framing. The world is laid out for a portrait screen: the grid is 7 cells
 * wide around x = 0, and the layout needs 5.125 units above and below y = 0 (the grid's bottom
 * edge sits at -1.625 - 3.5). The half height shown is the larger of that minimum and the one that
 * makes the grid's width fill the screen's width, so a narrow screen shows more above and below,
 * and a wide one shows the minimum with room at the sides. Detect applies it to the main camera;
 * the getters compute it from the screen, so they hold before any camera exists.
 */
using UnityEngine;


public class CCamera
{
    /// <summary>
    /// Half of the world width that must fit the screen: the grid's half width.
    /// </summary>
    private const float WIDTH_HALF_MIN  = CGrid.COL_COUNT_HALF;
    /// <summary>
    /// Half of the world height that the layout needs: the grid's offset plus its half height.
    /// </summary>
    private const float HEIGHT_HALF_MIN = 1.625f + CGrid.ROW_COUNT_HALF;

    public static void Detect()
    {
        Camera camera = Camera.main;
        if (camera != null)
        {
            camera.orthographicSize = HeightHalfGet();
        }
    }

    public static float HeightHalfGet()
    {
        return Mathf.Max(HEIGHT_HALF_MIN, WIDTH_HALF_MIN / AspectGet());
    }

    public static float HeightHalfMinGet()
    {
        return HEIGHT_HALF_MIN;
    }

    public static Vector3 ScreenTopLeftGet()
    {
        return new Vector3(-WidthHalfGet(), HeightHalfGet(), 0.0f);
    }

    public static Vector3 ScreenRightGet()
    {
        return Vector3.right * WidthHalfGet();
    }

    public static Vector3 WorldToScreen(Vector3 a_position)
    {
        Camera camera = Camera.main;
        if (camera != null)
        {
            return camera.WorldToScreenPoint(a_position);
        }

        // Without a camera, the projection of a camera centred on the origin.
        float heightHalf = HeightHalfGet();
        float widthHalf = WidthHalfGet();

        return new Vector3((a_position.x / widthHalf + 1.0f) * 0.5f * Screen.width,
                           (a_position.y / heightHalf + 1.0f) * 0.5f * Screen.height,
                           a_position.z);
    }

    private static float WidthHalfGet()
    {
        return HeightHalfGet() * AspectGet();
    }

    private static float AspectGet()
    {
        if (Screen.height <= 0)
        {
            return 1.0f;
        }

        return Screen.width / (float)Screen.height;
    }
}
