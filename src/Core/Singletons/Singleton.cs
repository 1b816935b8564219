using UnityEngine;
namespace Core.Singletons
{
	/// <summary>
	/// Generic singleton that can be attached to any unity object.
	/// </summary>
	/// <typeparam name="T">The singleton component attached to the object</typeparam>
	public class Singleton<T> : MonoBehaviour where T : Component
	{
		/// <summary>
		/// The lookup runs whenever _instance is null, which by Unity's == also includes a
		/// destroyed instance. With several instances the first one found is used and an error is
		/// logged. With none, a new GameObject named "_" plus the type name gets the component.
		/// </summary>
		private static T _instance;

		/// <summary>
		/// Instance getter, also assigns the singleton if there is only one instance in the scene.
		/// </summary>
		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					var instances = FindObjectsOfType(typeof(T)) as T[];

					if (instances.Length > 0)
					{
						_instance = instances[0];
					}
					if (instances.Length > 1)
					{
						Debug.LogError("There is more than one " + typeof(T).Name + " in the scene.");
					}
					if (_instance == null)
					{
						GameObject obj = new GameObject();
						obj.name = string.Format("_{0}", typeof(T).Name);
						_instance = obj.AddComponent<T>();
					}
				} 
				return _instance;
			}
		}
	}
}
