/*
 * Base of the game's managers: one live component per type, reached through Instance. Instance
 * gives the one that woke last, else one found in the loaded objects, else a new object made for
 * it. Awake records the instance and keeps its object across scene loads.
 */
using UnityEngine;

namespace DG
{
	public class DGSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				// A destroyed instance compares equal to null, so it is found or made again.
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();

					if (_instance == null)
					{
						GameObject obj = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(obj);
						_instance = obj.AddComponent<T>();
					}
				}

				return _instance;
			}
		}

		public virtual void Awake()
		{
			_instance = this as T;
			DontDestroyOnLoad(gameObject);
		}
	}
}
