/// <summary>
/// Sprite sorting orders: BACK 0, EXPLOSION 1, BRUSH 100 onward, MESSAGE 1000 onward.
/// </summary>
public class DSprite
{
    public enum EOrder
    {
        BACK,
        EXPLOSION,
        BRUSH = 100,
        GRID,
        GRID_MASK,
        POINTS,
        MESSAGE = 1000,
        HUD,
        FRONT,
    };
}
