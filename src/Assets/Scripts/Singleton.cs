/*
 * Generic MonoBehaviour base that keeps one static instance per subclass T, either found in the
 * scene or created on a new GameObject by CreateInstance. Every active instance also saves local
 * game data when Unity sends pause and quit messages.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		private const string SingletonContainerName = "Singletons";

		public static T instance = null;
		private static GameObject container = null;

		public void OnDestroy()
		{
			// Clears the shared static whenever any component of this type is destroyed, so
			// InstanceExists then reports false until CreateInstance runs again.
			instance = null;
		}

		public static bool InstanceExists()
		{
			return instance != null;
		}

		public static void CreateInstance()
		{
			if(instance == null)
			{
				// Try to find an existing instance
				instance = FindObjectOfType(typeof(T)) as T;

				if(instance == null)
				{
					// Create a new game object and put our singleton component on it
					instance = (new GameObject(typeof(T).Name, typeof(T))).GetComponent<T>();
				}
				else
				{
					DontDestroyOnLoad(instance.gameObject);
				}
			}
		}

        private void OnApplicationPause()
        {
            CALNEVEL.Game.SaveLocalDataToDisk();
        }

        private void OnApplicationQuit()
        {
            CALNEVEL.Game.SaveLocalDataToDisk();
        }
    }
}
