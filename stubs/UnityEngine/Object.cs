// Part of the stand-in for the Unity engine: Object, the base of every engine object (naming, cloning, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int _nextInstanceId;

		private readonly int _instanceId = ++_nextInstanceId;
		private string _name = "";
		internal bool _destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return _name;
		}

		internal virtual void SetName(string value)
		{
			_name = value;
		}

		public int GetInstanceID()
		{
			return _instanceId;
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return IsNull(this);
			}
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode()
		{
			return _instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			if (!IsNull(obj))
			{
				EngineLoop.ScheduleDestroy(obj, t);
			}
		}

		// No scene is ever unloaded in the stand-in, so every object already survives.
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
			{
				throw new ArgumentException("The Object you want to keep is null.");
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineLoop.sceneObjects)
			{
				if (go._destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					return go;
				}
				foreach (Component c in go._components)
				{
					if (type.IsInstanceOfType(c))
					{
						return c;
					}
				}
			}
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Clone(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, null, false, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, false, position, rotation);
		}

		private static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceGo == null && sourceComponent != null)
			{
				sourceGo = sourceComponent.gameObject;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			if (sourceGo == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				copy.name = original.name + "(Clone)";
				CopySerializedFields(original, copy, map);
				return copy;
			}
			List<Component> pairs = new List<Component>();
			GameObject clone = CloneTree(sourceGo, null, map, pairs);
			clone.name = sourceGo.name + "(Clone)";
			foreach (Component c in pairs)
			{
				CopySerializedFields(c, (Object)map[c], map);
			}
			Transform t = clone.transform;
			Transform src = sourceGo.transform;
			if (position.HasValue)
			{
				if (parent != null)
				{
					t.SetParent(parent, false);
				}
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (parent != null && !worldPositionStays)
			{
				t.SetParent(parent, false);
			}
			else
			{
				t.position = src.position;
				t.rotation = src.rotation;
				if (parent != null)
				{
					t.SetParent(parent, true);
				}
			}
			EngineLoop.AddToScene(clone);
			return sourceComponent != null ? map[sourceComponent] : clone;
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> pairs)
		{
			GameObject go = new GameObject(source.name, false);
			go._activeSelf = source._activeSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			Transform t = go.transform;
			t._localPosition = source.transform._localPosition;
			t._localRotation = source.transform._localRotation;
			t._localScale = source.transform._localScale;
			if (parent != null)
			{
				t.SetParent(parent, false);
			}
			map[source] = go;
			map[source.transform] = t;
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed)
				{
					continue;
				}
				Component copy = go.AttachComponent(c.GetType());
				map[c] = copy;
				pairs.Add(c);
			}
			foreach (Transform child in source.transform._children)
			{
				CloneTree(child.gameObject, t, map, pairs);
			}
			return go;
		}

		internal static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || depth > 10)
			{
				return null;
			}
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || (type.IsValueType && type.Namespace == "UnityEngine"))
			{
				return value;
			}
			if (type.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					dst.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
				}
				return dst;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList dst = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					dst.Add(CopyValue(item, map, depth + 1));
				}
				return dst;
			}
			if (value is IDictionary)
			{
				IDictionary entries = (IDictionary)JsonUtility.CreateSerializable(type);
				foreach (DictionaryEntry e in (IDictionary)value)
				{
					entries[e.Key] = CopyValue(e.Value, map, depth + 1);
				}
				return entries;
			}
			object copy = JsonUtility.CreateSerializable(type);
			foreach (FieldInfo f in SerializedFields(type))
			{
				f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
			}
			return copy;
		}

		private static readonly Dictionary<Type, List<FieldInfo>> _serializedFields = new Dictionary<Type, List<FieldInfo>>();

		// Unity's serialization rules: public or [SerializeField] instance fields, not [NonSerialized],
		// not readonly, whose type the engine serializes.
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (_serializedFields.TryGetValue(type, out list))
			{
				return list;
			}
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
					{
						continue;
					}
					if (IsSerializableType(f.FieldType, true) && !list.Exists(g => g.Name == f.Name))
					{
						list.Add(f);
					}
				}
			}
			_serializedFields[type] = list;
			return list;
		}

		internal static bool IsSerializableType(Type type, bool allowCollection)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (type.IsArray)
			{
				return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
			}
			if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType)
			{
				return false;
			}
			return type.IsDefined(typeof(SerializableAttribute), false) && (type.Namespace == "UnityEngine" || type.Namespace == null || !type.Namespace.StartsWith("System"));
		}
	}
}
