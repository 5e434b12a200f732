using UnityEngine;

/// <summary>
/// To be attached to an icon to make it appear to be 'loading'.
/// </summary>

[AddComponentMenu("Menu/IconLoading")]
public class BMenuIconLoading : MonoBehaviour
{
    const float ROTATION_SPEED = 220f;

    Transform m_transform;

    protected virtual void Start()
    {
        m_transform = transform;
    }

    public virtual void LateUpdate()
    {
        m_transform.Rotate(Vector3.forward, -ROTATION_SPEED * Time.deltaTime);
    }
}
