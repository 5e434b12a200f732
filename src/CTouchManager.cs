/*
 * Follows a single finger across frames. While no finger is tracked, Update adopts the first touch
 * that has just begun. It then keeps updating the previous and current positions for that finger
 * id until the touch ends, is canceled or disappears. Update reads Input directly, so its owner
 * must call it once per frame. Positions are screen coordinates with z left at zero.
 */
using UnityEngine;

public class CTouchManager : TSingleton<CTouchManager>
{
    /// <summary>
    /// -1 means no finger is tracked.
    /// </summary>
    private int m_touchId = -1;
    private Vector3 m_positionInitial = Vector3.zero;
    private Vector3 m_positionPrevious = Vector3.zero;
    private Vector3 m_positionCurrent = Vector3.zero;

    // CORE ------------------------------------------------------------
    public bool TouchedIs()
    {
        return m_touchId >= 0;
    }

    public Vector3 PositionInitialGet()
    {
        return m_positionInitial;
    }

    public Vector3 PositionPreviousGet()
    {
        return m_positionPrevious;
    }

    public Vector3 PositionCurrentGet()
    {
        return m_positionCurrent;
    }

    public void Update()
    {
        if (!TouchedIs())
        {
            int touchCount = Input.touchCount;

            for (int i = 0; i < touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);

                if (touch.phase == TouchPhase.Began)
                {
                    m_touchId = touch.fingerId;

                    m_positionInitial = touch.position;
                    // All three positions start equal, so the first movement delta is zero.
                    m_positionPrevious = m_positionInitial;
                    m_positionCurrent = m_positionInitial;
                    return;
                }
            }
        }
        else
        {
            // Touch indices can change between frames, so the tracked finger is found again by its
            // id.
            int touchIndex = TouchIndexGet(m_touchId);

            if (touchIndex >=0)
            {
                Touch touch = Input.GetTouch(touchIndex);

                if ((touch.phase == TouchPhase.Began) || (touch.phase == TouchPhase.Moved) || (touch.phase == TouchPhase.Stationary))
                {
                    m_positionPrevious = m_positionCurrent;
                    m_positionCurrent = touch.position;
                }
                else
                {
                    // Ended or Canceled releases the finger but still records its last position.
                    m_touchId = -1;

                    m_positionPrevious = m_positionCurrent;
                    m_positionCurrent = touch.position;
                }
            }
            else
            {
                // If the finger vanishes without an end phase, the positions keep their last
                // values.
                m_touchId = -1;
            }
        }
    }

    // COMPONENT -------------------------------------------------------
    protected override void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);

        base.Awake();
    }


    // UTIL ------------------------------------------------------------
    private int TouchIndexGet(int a_id)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).fingerId == a_id)
            {
                return i;
            }
        }

        return -1;
    }
}
