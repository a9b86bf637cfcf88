// Stand-in for UnityEngine.GameObject, MonoBehaviour, Transform and Time: the host calls
// Start/Update/OnGUI by name through SendMessage, as the engine would.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class GameObject
	{
		private List<MonoBehaviour> components_ = new List<MonoBehaviour>();
		private Transform transform_ = new Transform();

		public Transform transform
		{
			get { return transform_; }
		}

		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T component = new T();
			component.gameObject = this;
			components_.Add( component );
			return component;
		}

		/// <summary> Calls the named method, private or not, on each behaviour of the object. </summary>
		public void SendMessage( string method_name )
		{
			foreach( MonoBehaviour component in components_.ToArray() )
			{
				MethodInfo method = component.GetType().GetMethod( method_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null );
				if( null != method )
				{
					method.Invoke( component, null );
				}
			}
		}
	}

	public class MonoBehaviour
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}
	}

	public class Transform
	{
		public Vector3 position;
		public Vector3 eulerAngles;
	}

	public static class Time
	{
		/// <summary> Set by the host between frames. </summary>
		public static float deltaTime;
	}
}
