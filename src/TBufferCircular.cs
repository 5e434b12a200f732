/// <summary>
/// A fixed-size ring buffer. Write appends at the write offset, and Read removes from the read
/// offset. Get peeks relative to the oldest item without removing it. Both offsets wrap modulo the
/// length.
/// </summary>
public class TBufferCircular<T>
{
    private T[] m_data;
    private int m_dataLength;
    private int m_dataReadableCount;
    private int m_offsetRead;
    private int m_offsetWrite;

    public TBufferCircular(int a_length)
    {
        m_dataLength = a_length;
        m_data = new T[m_dataLength];
        Clear();
    }

    public T Get(int a_index)
    {
        if (a_index >= m_dataReadableCount)
        {
            return default(T);
        }

        // With length 4, read offset 3 and index 2, the slot is (3+2)%4 = 1.
        int l_index = (m_offsetRead + a_index) % m_dataLength;
        return m_data[l_index];
    }

	public bool Read(out T a_data)
	{
		if(m_dataReadableCount < 1)
		{
            a_data = default(T);
			return false;
		}
        
        a_data = m_data[m_offsetRead];
        m_offsetRead = (m_offsetRead + 1) % m_dataLength;
        m_dataReadableCount --;
		return true;
	}

    public void Write(T a_data, bool a_overwrite)
    {
        // When the buffer is full and overwrite is false, the new item is dropped and the stored
        // data stays as it was.
        if(false == a_overwrite && m_dataReadableCount >= m_dataLength)
		{
			return;
		}

        m_data[m_offsetWrite] = a_data;
        m_offsetWrite = (m_offsetWrite + 1) % m_dataLength;
        
        if(m_dataReadableCount < m_dataLength)
		{
            m_dataReadableCount ++;
		}
        else
        {
            // When the buffer is full, the oldest item has just been overwritten. Moving the read
            // offset forward keeps reads starting at the new oldest item.
            m_offsetRead = (m_offsetRead + 1) % m_dataLength;
        }
    }
    
	public int DataLengthGet()
	{
		return m_dataLength;
	}
    
	public int DataReadableCountGet()
	{
		return m_dataReadableCount;
	}
	
	public void Clear()
	{
		// Only the counters reset. Old values stay in the array until they are overwritten, but
		// Get and Read cannot reach them while the count is zero.
		m_dataReadableCount = 0;
        m_offsetRead = 0;
        m_offsetWrite = 0;
	}
}
