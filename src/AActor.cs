/*
 * Base behaviour for game actors. It caches its Transform and keeps its own angle, scale and
 * unscaled radius beside it, so the getters return stored values instead of reading the Transform
 * back. The effective radius is the stored radius times the stored scale, and the screen hit tests
 * and the debug gizmo both use it. Activate and Deactivate switch the whole GameObject, while Show
 * and Hide switch only the renderer, so a hidden actor stays active and keeps updating. The sound
 * helpers go through the sound manager singleton and derive stereo pan from world x.
 */
using UnityEngine;


public class AActor : MonoBehaviour
{
// VARIABLES
//==============================================================================

    protected const float   RADIUS_DEFAULT      = 0.5f;
    /// <summary>
    /// World x distance that maps to a pan of 1 before clamping. For example, x = 1.75 gives a pan
    /// of 0.5.
    /// </summary>
    protected const float   SOUND_PAN_DISTANCE  = 3.5f;
    /// <summary>
    /// Pan limit in either direction. For example, x = 7 gives 2.0, which is clamped to 0.8.
    /// </summary>
    protected const float   SOUND_PAN_MAX       = 0.8f;

    /// <summary>
    /// Set in Awake and again in ParentSet, and read by almost every method here. It is null until
    /// one of those two has run.
    /// </summary>
    protected Transform     m_transform     = null;

    protected float         m_angle         = 0.0f;
    /// <summary>
    /// Unscaled radius. RadiusGet multiplies it by m_scale, so changing the scale changes the
    /// effective radius without touching this field.
    /// </summary>
    private   float         m_radius        = RADIUS_DEFAULT;
    protected float         m_scale         = 1.0f;

    /// <summary>
    /// Reused by ScreenRectGet to avoid allocating a new Rect on each call. Every call overwrites
    /// it, and callers get a copy because Rect is a struct.
    /// </summary>
    private   Rect          m_screenRect = new Rect();

// METHODS
//==============================================================================


    public void Activate()
    {
        gameObject.SetActive(true);
    }


    public bool ActivatedIs()
    {
        return gameObject.activeSelf;
    }


    public void Deactivate()
    {
        gameObject.SetActive(false);
    }


    public void ParentSet(Transform a_parent)
    {
        // Caches the Transform here as well, so parenting does not depend on Awake having run
        // first.
        m_transform = base.transform;
        m_transform.parent = a_parent;
    }


    public Vector3 PositionGet()
    {
        return m_transform.position;
    }


    public void PositionSet(Vector3 a_position)
    {
        m_transform.position = a_position;
    }


    public Transform TransformGet()
    {
        return m_transform;
    }


    /// <summary>
    /// Projects the actor's centre and a point one scaled radius to its right into screen space.
    /// The distance between the two projected points is the radius in pixels. That value is added
    /// to a_radius, and the result of CMath.SegmentCircleCheck for the movement from
    /// a_positionPrevious to a_positionCurrent is returned as is.
    /// </summary>
    public virtual float ScreenCheck(Vector2 a_positionPrevious, Vector2 a_positionCurrent, float a_radius)
    {
        Vector3     onScreenAccurate;
        Vector3     edgeScreenAccurate;
        Vector3     position        = m_transform.position;
        float       radius          = RadiusGet();
        float       pixelRadius;
        
        onScreenAccurate    = CCamera.WorldToScreen(position);
        edgeScreenAccurate  = Vector3.right * radius;
        edgeScreenAccurate  = CCamera.WorldToScreen(position + edgeScreenAccurate) - onScreenAccurate;
        pixelRadius         = edgeScreenAccurate.magnitude;

        return CMath.SegmentCircleCheck(a_positionPrevious, a_positionCurrent, onScreenAccurate, 
            a_radius + pixelRadius);
    }
    /// <summary>
    /// Builds a rectangle from the projected top-left and bottom-right corners of the actor's
    /// bounding square. y is measured from the top edge. For example, with Screen.height 800, top y
    /// 600 and bottom y 500, this gives y = 200 and height = 100.
    /// </summary>
    public virtual Rect ScreenRectGet()
    {
        Vector3     minScreenAccurate, maxScreenAccurate;
        Vector3     position        = m_transform.position;
        float       radius          = RadiusGet();

        minScreenAccurate   = CCamera.WorldToScreen(position + (Vector3.up * radius) + (Vector3.left * radius));
        maxScreenAccurate   = CCamera.WorldToScreen(m_transform.position + (Vector3.down * radius) + (Vector3.right * radius));

        m_screenRect.x          = minScreenAccurate.x;
        m_screenRect.y          = Screen.height - minScreenAccurate.y;
        m_screenRect.width      = maxScreenAccurate.x - minScreenAccurate.x;
        m_screenRect.height     = minScreenAccurate.y - maxScreenAccurate.y;

        return m_screenRect;
    }


    protected virtual void Awake()
    {
        m_transform = base.transform;
    }


    public virtual void ExplicitUpdate()
    {

    }


    protected virtual void OnDrawGizmos()
    {
        // Black when the actor is active and red when it is not. The sphere uses the scaled
        // radius.
        Gizmos.color = ActivatedIs() ? Color.black : Color.red;
        Gizmos.DrawWireSphere(transform.position, RadiusGet());
    }


    public virtual void Show()
    {
        // The renderer is only written when its state actually changes.
        if (!renderer.enabled)
        {
            renderer.enabled = true;
        }
    }


    public virtual void Hide()
    {
        if (renderer.enabled)
        {
            renderer.enabled = false;
        }
    }

    public bool VisibleIs()
    {
        return renderer.enabled;
    }


    public void ScaleSet(float a_scale)
    {
        m_scale                 = a_scale;
        // Uniform scale. m_scale is the value RadiusGet uses.
        m_transform.localScale  = Vector3.one * m_scale;
    }
    public void ScaleSet(Vector3 a_scale)
    {
        // Only x is kept in m_scale, so the radius follows the x axis. For example, (2, 1, 1)
        // doubles the radius.
        m_scale                 = a_scale.x;
        m_transform.localScale  = a_scale;
    }


    public float ScaleGet()
    {
        return m_scale;
    }


    public void AngleSet(float a_angle)
    {
        m_angle = a_angle;
        // Rotates only about z, in degrees, and replaces any x or y rotation.
        m_transform.eulerAngles = Vector3.forward * m_angle;
    }


    public float AngleGet()
    {
        return m_angle;
    }


    public float RadiusGet()
    {
        return m_radius * ScaleGet();
    }


    public void RadiusSet(float a_radius)
    {
        m_radius = a_radius;
    }


    public static void SoundPlay(string a_name, float a_volume)
    {
        CSoundManager   soundManager = TManagerSingleton<CSoundManager>.Get();
        // When Get returns null, nothing is played.
        if (soundManager != null)
        {
            // Same call as the positional overload, but with pan fixed at 0.
            soundManager.Play(a_name, a_volume, 0.0f, 0.0f);
        }
    }
    public static void SoundPlay(string a_name, float a_volume, Vector3 a_position)
    {
        CSoundManager   soundManager = TManagerSingleton<CSoundManager>.Get();
        if (soundManager != null)
        {
            // Only world x affects pan. For example, x = -7 gives -2.0, which the next line clamps
            // to -0.8.
            float   pan = a_position.x / SOUND_PAN_DISTANCE;

            pan = Mathf.Clamp(pan, -SOUND_PAN_MAX, SOUND_PAN_MAX);
            soundManager.Play(a_name, a_volume, 0.0f, pan);
        }
    }
}
