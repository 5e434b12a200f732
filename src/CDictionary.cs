/*
 * Key/value store behind CStorage and CGameStorage. Values are kept as objects and read back as
 * int, long or string, so a value written as an int and read back from JSON as a long converts
 * again. A missing key, or a value that does not convert, gives the caller's default. The whole
 * store is written to and read from one JSON object with MiniJSON.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;


public class CDictionary
{
    public CDictionary()
    {
    }

    // Int
    public int Get(string a_key, int a_valueDefault)
    {
        object value = ValueGet(a_key);
        if (value != null)
        {
            try
            {
                return Convert.ToInt32(value);
            }
            catch
            {
            }
        }

        return a_valueDefault;
    }

    public void Set(string a_key, int a_value)
    {
        m_values[a_key] = a_value;
    }

    // Long
    public long Get(string a_key, long a_valueDefault)
    {
        object value = ValueGet(a_key);
        if (value != null)
        {
            try
            {
                return Convert.ToInt64(value);
            }
            catch
            {
            }
        }

        return a_valueDefault;
    }

    public void Set(string a_key, long a_value)
    {
        m_values[a_key] = a_value;
    }

    // String
    public string Get(string a_key, string a_valueDefault)
    {
        object value = ValueGet(a_key);
        if (value != null)
        {
            return value.ToString();
        }

        return a_valueDefault;
    }

    public void Set(string a_key, string a_value)
    {
        m_values[a_key] = a_value;
    }

    // COMMON
    public bool Check(string a_key)
    {
        return m_values.ContainsKey(a_key);
    }

    public void Clear()
    {
        m_values.Clear();
    }

    // JSON
    public string JsonSerialize()
    {
        return Json.Serialize(m_values);
    }

    public void JsonDeserialize(string a_json)
    {
        // The text replaces the whole store; text that is not a JSON object leaves it unchanged.
        if (a_json == null)
        {
            return;
        }

        Dictionary<string, object> values = Json.Deserialize(a_json) as Dictionary<string, object>;
        if (values != null)
        {
            m_values.Clear();

            foreach (KeyValuePair<string, object> pair in values)
            {
                m_values[pair.Key] = pair.Value;
            }
        }
    }

    private object ValueGet(string a_key)
    {
        object value;
        if (a_key != null && m_values.TryGetValue(a_key, out value))
        {
            return value;
        }

        return null;
    }

    private Dictionary<string, object> m_values = new Dictionary<string, object>();
}
