using UnityEngine;

/// <summary>
/// Base of the game's managers. Instance returns the scene's object, else makes one on a new
/// GameObject. The first instance is kept across scenes; a second one destroys itself.
/// </summary>
public class DGSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
				if (_instance == null)
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return _instance;
		}
	}

	public virtual void Awake()
	{
		if (_instance == null || _instance == this)
		{
			_instance = this as T;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
