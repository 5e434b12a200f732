using UnityEngine;

/// <summary>
/// A fixed-size pool of actors that Allocate creates from a prefab up front, then deactivates and
/// parents. AvailableFind hands out the first inactive one. ExplicitUpdate ticks only the active
/// ones.
/// </summary>
public class TPool<T> where T : AActor 
{
	private int m_instanceCountMax;
	private T[] m_instances;

    public TPool()
    {}

	public void Allocate(Transform a_prefab, Transform a_parent, Vector3 a_position, int a_countMax)
	{
		// Before Allocate the count is 0, so the other methods loop zero times and return null or
		// do nothing.
		m_instanceCountMax = a_countMax;
		m_instances = new T[m_instanceCountMax];
        
		for(int l_index = 0 ; l_index < m_instanceCountMax ; ++l_index)
		{
            m_instances[l_index] = AManager.Instantiate<T>(a_prefab, a_parent, a_position);
			// A failed instantiation leaves a null slot. Every loop skips null slots, so the
			// usable count can be below the maximum.
			if(null != m_instances[l_index])
			{
            	m_instances[l_index].Deactivate();
            	m_instances[l_index].ParentSet(a_parent);
			}
		}
	}

    public T AvailableFind()
    {
        for(int l_index = 0 ; l_index < m_instanceCountMax ; ++l_index)
        {
            if (null != m_instances[l_index] && false == m_instances[l_index].ActivatedIs())
            {
                // The returned actor is not activated here. Until the caller activates it,
                // repeated calls return the same instance.
                return m_instances[l_index];
            }
        }
        
        return null;
    }

    public void ExplicitUpdate()
    {
        for(int l_index = 0 ; l_index < m_instanceCountMax ; ++l_index)
        {
            if (null != m_instances[l_index] && m_instances[l_index].ActivatedIs())
            {
                m_instances[l_index].ExplicitUpdate();
            }
        }
    }
}
