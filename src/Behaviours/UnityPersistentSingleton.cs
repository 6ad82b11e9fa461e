using UnityEngine;

namespace Cynora.Behaviours
{
	/// <summary>
	/// Make a class derived from UnityPersistentSingleton<T> to be a persistent across scenes singleton.
	/// </summary>
	public class UnityPersistentSingleton<T> : MonoBehaviour where T : Component
	{
		/// <summary>
		/// The instance.
		/// </summary>
		private static T _instance;
		
		/// <summary>
		/// Returns the instance of this singleton.
		/// </summary>
		public static T Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType (typeof(T)) as T;
					// No scene object exists, so a hidden GameObject that is never saved with the
					// scene is created to hold the instance.
					if (_instance == null) {
						var go = new GameObject (typeof(T).Name) { hideFlags = HideFlags.DontSave | HideFlags.HideAndDontSave };
						// AddComponent runs Awake at once while _instance is still null, so Awake
						// adopts this component and the assignment here stores the same object.
						_instance = go.AddComponent (typeof(T)) as T;
					}
				}
		
				return _instance;
			}
		}

		protected virtual void Awake ()
		{
			DontDestroyOnLoad (gameObject);

			if (_instance == null) {
				_instance = this as T;
			} else if (_instance != this) {
				// Destroys the whole duplicate GameObject, along with any other components on it.
				Destroy (gameObject);
			}
		}
	}
}
