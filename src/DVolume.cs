/// <summary>
/// Volume levels as fractions of full scale, from 0.4 up to 1.0.
/// </summary>
public class DVolume
{
    public const float LOW = 0.4f;
    public const float MEDIUM = 0.6f;
    public const float HIGH = 0.85f;
    public const float MAX = 1.0f;
}
