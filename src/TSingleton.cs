using UnityEngine;

/// <summary>
/// A per-type singleton actor. Registration in Awake works like the manager variant. Get is lazy:
/// if nothing is registered, it searches the scene and takes the result only when exactly one
/// instance exists.
/// </summary>
public class TSingleton<T> : AActor where T : TSingleton<T>
{
	public TSingleton(){
	}

	private static T s_instance;

	public static T Get()
	{
		if (s_instance == null)
		{
			// A found instance is cached, so later calls skip the scene search.
			s_instance = InstanceFind();
		}
		return s_instance;
	}

	protected override void Awake ()
	{
		if (s_instance == null)
		{
			s_instance = (T)this;
			base.Awake();
		}
		else
		{
			Debug.LogError("Singleton " + typeof(T).ToString() + " already instantiated");
		}
	}

	private void OnApplicationQuit ()
	{
		s_instance = null;
	}
	
	private static T InstanceFind ()
	{
        T[] l_instances = FindObjectsOfType(typeof(T)) as T[];
		// Zero matches and several matches both log an error and return null, so Get retries the
		// search on its next call.
		if(null == l_instances || l_instances.Length < 1)
		{
            Debug.LogError("Unable to find the " + typeof(T).ToString() + " singleton");
		}
		else if(l_instances.Length > 1)
		{
            Debug.LogError("Too many instances of the " + typeof(T).ToString() + " singleton");
		}
		else
		{
			return l_instances[0];
		}
		
		return null;
	}
}
