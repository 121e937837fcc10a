// Not Unity API: the stand-in's own entry point, through which the host and the tests run the engine's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, double>> _pendingDestroy = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// Set by Application.Quit; the host stops running frames when it turns true.
		public static bool quitRequested { get; internal set; }

		// The platform behind Application.platform and Application.isEditor: the phone the game is made for.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		// Folder behind Application.persistentDataPath; null = <user's local data folder>/<Application.identifier>.
		public static string persistentDataPath { get; set; }

		// Folder behind Application.dataPath, whose "Resources" folders Resources reads; null = the repository's src/.
		public static string dataPath { get; set; }

		// One frame: Start of new scripts, Update, coroutines, LateUpdate, end-of-frame coroutines, then destruction.
		public static void RunFrame(float deltaTime)
		{
			Time.Advance(deltaTime);
			behaviours.RemoveAll(b => b._destroyed);
			coroutines.RemoveAll(c => c._done);
			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour mb in list)
			{
				if (mb._onEnableCalled && !mb._started && !mb._destroyed)
				{
					mb._started = true;
					Call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in list)
			{
				if (mb._onEnableCalled && mb._started && !mb._destroyed)
				{
					Call(mb, "Update");
				}
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				co.Resume(false);
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb._onEnableCalled && mb._started && !mb._destroyed)
				{
					Call(mb, "LateUpdate");
				}
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				co.Resume(true);
			}
			ProcessDestroys();
		}

		// Runs frames of deltaTime until the given seconds have passed (or Application.Quit was called).
		public static void RunSeconds(float seconds, float deltaTime = 1f / 60f)
		{
			double end = Time._time + seconds - 1E-06;
			while (Time._time < end && !quitRequested)
			{
				RunFrame(deltaTime);
			}
		}

		// The objects now in the scene, in the order they came in (the host looks among them for what the player taps).
		public static GameObject[] SceneObjects()
		{
			return sceneObjects.FindAll(go => !go._destroyed).ToArray();
		}

		// Destroys every scene object (OnDisable/OnDestroy run) and resets the clock, the random seed, the mouse, the quit
		// flag and the Resources cache, for a clean start.
		public static void Reset()
		{
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (!go._destroyed && go.transform._parent == null)
				{
					DestroyGameObject(go);
				}
			}
			sceneObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			_pendingDestroy.Clear();
			Physics2D.colliders.Clear();
			Time.Reset();
			Random.Seed(0);
			Input.Reset();
			quitRequested = false;
			Resources.ClearCache();
		}

		internal static void AddToScene(GameObject go)
		{
			MarkInScene(go);
			RefreshActive(go);
		}

		private static void MarkInScene(GameObject go)
		{
			if (!go._inScene)
			{
				go._inScene = true;
				sceneObjects.Add(go);
				foreach (Component c in go._components)
				{
					Register(c);
				}
			}
			foreach (Transform child in go.transform._children)
			{
				MarkInScene(child.gameObject);
			}
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour)
			{
				behaviours.Add((MonoBehaviour)c);
			}
			else if (c is Collider2D)
			{
				Physics2D.colliders.Add((Collider2D)c);
			}
		}

		internal static int RootIndex(Transform t)
		{
			int index = 0;
			foreach (GameObject go in sceneObjects)
			{
				if (go.transform == t)
				{
					return index;
				}
				if (!go._destroyed && go.transform._parent == null)
				{
					index++;
				}
			}
			return 0;
		}

		// Brings the scripts of go and its children in line with whether go is now active in the scene.
		internal static void RefreshActive(GameObject go)
		{
			bool now = go._inScene && !go._destroyed && go.activeInHierarchy;
			if (now != go._activeCached)
			{
				go._activeCached = now;
				foreach (Component c in go._components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb._destroyed)
					{
						continue;
					}
					if (go._activeCached != now)
					{
						break;
					}
					if (now)
					{
						Activate(mb);
					}
					else
					{
						StopCoroutines(mb);
						RefreshEnabled(mb);
					}
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				RefreshActive(child.gameObject);
			}
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (!mb._awoken)
			{
				mb._awoken = true;
				Call(mb, "Awake");
			}
			RefreshEnabled(mb);
		}

		internal static void RefreshEnabled(MonoBehaviour mb)
		{
			bool on = !mb._destroyed && mb._awoken && mb.m_Enabled && mb.gameObject._activeCached;
			if (on && !mb._onEnableCalled)
			{
				mb._onEnableCalled = true;
				Call(mb, "OnEnable");
			}
			else if (!on && mb._onEnableCalled)
			{
				mb._onEnableCalled = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co._owner == mb)
				{
					co.Stop();
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			_pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time._time + delay));
		}

		private static void ProcessDestroys()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (KeyValuePair<Object, double> entry in _pendingDestroy.ToArray())
				{
					if (entry.Value <= Time._time + 1E-06)
					{
						_pendingDestroy.Remove(entry);
						DestroyNow(entry.Key);
						any = true;
					}
				}
			}
			sceneObjects.RemoveAll(go => go._destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed)
			{
				return;
			}
			if (obj is GameObject)
			{
				DestroyGameObject((GameObject)obj);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component)
			{
				DestroyComponent((Component)obj);
			}
			else
			{
				obj._destroyed = true;
			}
		}

		private static void DestroyGameObject(GameObject go)
		{
			if (go._destroyed)
			{
				return;
			}
			foreach (Component c in go._components.ToArray())
			{
				if (!(c is Transform))
				{
					DestroyComponent(c);
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				DestroyGameObject(child.gameObject);
			}
			Transform t = go.transform;
			if (t._parent != null)
			{
				t._parent._children.Remove(t);
			}
			go._destroyed = true;
			t._destroyed = true;
			go._activeCached = false;
		}

		private static void DestroyComponent(Component c)
		{
			if (c._destroyed)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb);
				if (mb._onEnableCalled)
				{
					mb._onEnableCalled = false;
					Call(mb, "OnDisable");
				}
				if (mb._awoken)
				{
					Call(mb, "OnDestroy");
				}
			}
			c._destroyed = true;
			c.gameObject._components.Remove(c);
		}

		private static void Call(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m == null || m.GetParameters().Length != 0)
			{
				return;
			}
			IEnumerator routine = Invoke(m, mb, null) as IEnumerator;
			if (routine != null && message == "Start" && !mb._destroyed)
			{
				mb.StartCoroutine(routine);
			}
		}

		// Calls m as the engine does: an exception is logged and the frame goes on.
		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		// The method of that name on the type or its bases, of any access level, parameterless ones first.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!_methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				_methods[type] = byName;
			}
			MethodInfo found;
			if (byName.TryGetValue(name, out found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && (found == null || m.GetParameters().Length < found.GetParameters().Length))
					{
						found = m;
					}
				}
			}
			byName[name] = found;
			return found;
		}
	}
}
