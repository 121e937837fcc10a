// Part of the stand-in for the Unity engine: GameObject, the scene node that holds a Transform and components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _inScene;
		internal bool _activeCached;
		private readonly Transform _transform;
		private string _tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (inScene)
			{
				EngineLoop.AddToScene(this);
			}
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return _tag; }
			set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer { get; set; }

		internal bool CompareTag(string tag)
		{
			return _tag == tag;
		}

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				Transform p = _transform._parent;
				return _activeSelf && (p == null || p.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf != value)
			{
				_activeSelf = value;
				EngineLoop.RefreshActive(this);
			}
		}

		public static GameObject Find(string name)
		{
			string path = name.TrimStart('/');
			string[] parts = path.Split(new char[] { '/' }, 2);
			foreach (GameObject go in EngineLoop.sceneObjects)
			{
				if (go._destroyed || !go.activeInHierarchy || go.name != parts[0] || (name.StartsWith("/") && go.transform._parent != null))
				{
					continue;
				}
				Transform found = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
				if (found != null && found.gameObject.activeInHierarchy)
				{
					return found.gameObject;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type0) == null)
				{
					AddComponent(req.m_Type0);
				}
			}
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
				return null;
			}
			Component c = AttachComponent(componentType);
			if (_inScene)
			{
				EngineLoop.Register(c);
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && _activeCached)
				{
					EngineLoop.Activate(mb);
				}
			}
			return c;
		}

		internal Component AttachComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c._gameObject = this;
			_components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		internal T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			CollectComponents(list);
			return list.ToArray();
		}

		private void CollectComponents<T>(List<T> list)
		{
			foreach (Component c in _components)
			{
				if (c is T)
				{
					list.Add((T)(object)c);
				}
			}
		}

		internal T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		private Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				Component c = GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			foreach (Transform child in _transform._children)
			{
				Component c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		private void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				CollectComponents(list);
			}
			foreach (Transform child in _transform._children)
			{
				child.gameObject.CollectInChildren(list, includeInactive);
			}
		}

		internal void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in _components.ToArray())
				{
					if (c is MonoBehaviour && !c._destroyed)
					{
						MethodInfo m = EngineLoop.FindMethod(c.GetType(), methodName);
						if (m != null && m.GetParameters().Length <= 1)
						{
							EngineLoop.Invoke(m, c, m.GetParameters().Length == 0 ? null : new object[] { value });
							received = true;
						}
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}
}
