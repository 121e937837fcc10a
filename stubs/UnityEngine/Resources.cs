// Part of the stand-in for the Unity engine: Resources, loading assets from the game's "Resources" folders.
//
// Every folder named "Resources" below Application.dataPath is searched; an asset's path is its path below that
// folder without the extension (Resources.Load("Prefabs/Effects/Hit") reads .../Resources/Prefabs/Effects/Hit.prefab.json).
// Formats:
//  * Prefab, "<path>.prefab.json": a GameObject tree
//      {"name": "Hit", "active": true, "tag": "Untagged", "layer": 0, "localPosition": [0, 0, 0], "localScale": [1, 1, 1],
//       "components": [{"type": "Namespace.TypeName", "enabled": true, "fields": {...}}], "children": [ ...same shape... ]}
//    "fields" hold field values as JsonUtility reads them (public and [SerializeField] fields; for the engine's
//    own components their properties: "size", "offset", "radius", "isTrigger", "color", "sortingOrder", ...).
//    A field holding an engine object is written {"ref": "child/path"} (a GameObject of this prefab, "" = the root;
//    with "component": "TypeName" a component on it) or {"asset": "path/in/Resources"} (another resource).
//    All keys but "type" are optional; an object without a "layer" is on its parent's. Loading gives the prefab as an
//    asset outside the scene (no Awake, no Update, not found by FindObjectOfType); Instantiate clones it into the
//    scene. Load<SomeComponent> gives that component of the prefab's root.
//  * ScriptableObject, "<path>.asset.json": the values of its fields, same rules; its type is the "type" key
//    ("Namespace.TypeName") or else the requested type.
//  * TextAsset, "<path>.txt": its text.
//  * Texture, "<path>.texture.json": {"width": 512, "height": 128}, a Texture2D of that size; the art itself is not
//    here, its pixels are blank. Loaded as a Sprite it is a texture imported as a single sprite: the whole texture,
//    pivot at its center, "pixelsPerUnit" of the file (100 if not given).
// Anything else is not there: Load returns null, as the engine does for a missing asset.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }
	}

	public sealed class Resources
	{
		private const string PrefabExtension = ".prefab.json";
		private const string AssetExtension = ".asset.json";
		private const string TextExtension = ".txt";
		private const string TextureExtension = ".texture.json";

		private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		private static List<string> _folders;
		private static string _foldersOf;

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string p = Normalize(path);
			List<T> list = new List<T>();
			foreach (string folder in Folders())
			{
				string dir = Path.Combine(folder, p);
				if (!Directory.Exists(dir))
				{
					continue;
				}
				List<string> files = new List<string>(Directory.EnumerateFiles(dir, "*.json", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					string name = Path.GetRelativePath(folder, file).Replace('\\', '/');
					if (name.EndsWith(PrefabExtension) || name.EndsWith(AssetExtension))
					{
						T asset = (T)Load(name.Substring(0, name.Length - (name.EndsWith(PrefabExtension) ? PrefabExtension.Length : AssetExtension.Length)), typeof(T));
						if (asset != null && !list.Contains(asset))
						{
							list.Add(asset);
						}
					}
				}
			}
			T single = (T)Load(p, typeof(T));
			if (single != null && !list.Contains(single))
			{
				list.Add(single);
			}
			return list.ToArray();
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return new ResourceRequest { asset = Load(path, typeof(Object)), isDone = true };
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload is GameObject || assetToUnload is Component)
			{
				Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
				return;
			}
			foreach (KeyValuePair<string, Object> entry in new List<KeyValuePair<string, Object>>(_cache))
			{
				if (ReferenceEquals(entry.Value, assetToUnload))
				{
					_cache.Remove(entry.Key);
				}
			}
		}

		// The engine frees the assets nothing references; the stand-in's cache holds only what the game loaded.
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}

		internal static void ClearCache()
		{
			_cache.Clear();
			_folders = null;
		}

		private static string Normalize(string path)
		{
			return path.Replace('\\', '/').Trim('/');
		}

		private static List<string> Folders()
		{
			string dataPath = Application.dataPath;
			if (_folders == null || _foldersOf != dataPath)
			{
				_folders = new List<string>();
				if (Directory.Exists(dataPath))
				{
					_folders.AddRange(Directory.EnumerateDirectories(dataPath, "Resources", SearchOption.AllDirectories));
					_folders.Sort(StringComparer.Ordinal);
				}
				_foldersOf = dataPath;
			}
			return _folders;
		}

		private static string FindFile(string path, string extension)
		{
			foreach (string folder in Folders())
			{
				string file = Path.Combine(folder, path + extension);
				if (File.Exists(file))
				{
					return file;
				}
			}
			return null;
		}

		internal static Object Load(string path, Type type)
		{
			path = Normalize(path);
			bool anyType = type == typeof(Object);
			Object asset = null;
			if (anyType || type.IsInterface || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
			{
				asset = LoadPrefab(path);
			}
			if (asset == null && (anyType || typeof(ScriptableObject).IsAssignableFrom(type)))
			{
				asset = LoadScriptableObject(path, type);
			}
			if (asset == null && (anyType || type == typeof(TextAsset)))
			{
				string file = FindFile(path, TextExtension);
				if (file != null)
				{
					asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				}
			}
			if (asset == null && (anyType || typeof(Texture).IsAssignableFrom(type)))
			{
				asset = LoadTexture(path);
			}
			if (asset == null && type == typeof(Sprite))
			{
				asset = LoadSprite(path);
			}
			GameObject go = asset as GameObject;
			if (go != null && !anyType && type != typeof(GameObject))
			{
				return go.GetComponent(type);
			}
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		private static Object LoadPrefab(string path)
		{
			Object cached;
			if (_cache.TryGetValue(path + PrefabExtension, out cached))
			{
				return cached;
			}
			string file = FindFile(path, PrefabExtension);
			if (file == null)
			{
				return null;
			}
			JObject data = (JObject)JsonUtility.Parse(File.ReadAllText(file));
			List<KeyValuePair<Component, JObject>> fields = new List<KeyValuePair<Component, JObject>>();
			GameObject root = BuildNode(data, null, fields);
			if (data["name"] == null)
			{
				root.name = Path.GetFileName(path);
			}
			_cache[path + PrefabExtension] = root;
			foreach (KeyValuePair<Component, JObject> entry in fields)
			{
				WithResolver(root, () => JsonUtility.Populate(entry.Value, entry.Key));
			}
			return root;
		}

		private static GameObject BuildNode(JObject data, Transform parent, List<KeyValuePair<Component, JObject>> fields)
		{
			GameObject go = new GameObject((string)data["name"] ?? "GameObject", false);
			go._activeSelf = data["active"] == null || (bool)data["active"];
			go.tag = (string)data["tag"];
			go.layer = data["layer"] != null ? (int)data["layer"] : parent != null ? parent.gameObject.layer : 0;
			Transform t = go.transform;
			t._localPosition = ReadVector(data["localPosition"], Vector3.zero);
			t._localScale = ReadVector(data["localScale"], Vector3.one);
			if (parent != null)
			{
				t._parent = parent;
				parent._children.Add(t);
			}
			foreach (JObject c in (data["components"] as JArray) ?? new JArray())
			{
				Type type = FindType((string)c["type"]);
				if (type == null || !typeof(Component).IsAssignableFrom(type))
				{
					Debug.LogWarning("The referenced script (" + (string)c["type"] + ") on this Behaviour (Game Object '" + go.name + "') is missing!");
					continue;
				}
				Component component = type == typeof(Transform) ? t : go.AttachComponent(type);
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && c["enabled"] != null)
				{
					behaviour.m_Enabled = (bool)c["enabled"];
				}
				JObject values = c["fields"] as JObject;
				if (values != null)
				{
					fields.Add(new KeyValuePair<Component, JObject>(component, values));
				}
			}
			foreach (JObject child in (data["children"] as JArray) ?? new JArray())
			{
				BuildNode(child, t, fields);
			}
			return go;
		}

		private static Vector3 ReadVector(JToken token, Vector3 fallback)
		{
			JArray a = token as JArray;
			if (a == null)
			{
				return fallback;
			}
			return new Vector3(a.Count > 0 ? (float)a[0] : 0f, a.Count > 1 ? (float)a[1] : 0f, a.Count > 2 ? (float)a[2] : 0f);
		}

		private static Object LoadScriptableObject(string path, Type type)
		{
			Object cached;
			if (_cache.TryGetValue(path + AssetExtension, out cached))
			{
				return cached;
			}
			string file = FindFile(path, AssetExtension);
			if (file == null)
			{
				return null;
			}
			JObject data = (JObject)JsonUtility.Parse(File.ReadAllText(file));
			Type assetType = data["type"] != null ? FindType((string)data["type"]) : type;
			if (assetType == null || assetType.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(assetType))
			{
				Debug.LogError("Resources: no ScriptableObject type for " + file);
				return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(assetType, true);
			so.name = Path.GetFileName(path);
			_cache[path + AssetExtension] = so;
			WithResolver(null, () => JsonUtility.Populate(data, so));
			so.OnCreated();
			return so;
		}

		private static Object LoadTexture(string path)
		{
			Object cached;
			if (_cache.TryGetValue(path + TextureExtension, out cached))
			{
				return cached;
			}
			string file = FindFile(path, TextureExtension);
			if (file == null)
			{
				return null;
			}
			JObject data = (JObject)JsonUtility.Parse(File.ReadAllText(file));
			Texture2D texture = new Texture2D((int)data["width"], (int)data["height"]) { name = Path.GetFileName(path) };
			_cache[path + TextureExtension] = texture;
			return texture;
		}

		private static Object LoadSprite(string path)
		{
			Object cached;
			if (_cache.TryGetValue(path + ".sprite", out cached))
			{
				return cached;
			}
			Texture2D texture = LoadTexture(path) as Texture2D;
			if (texture == null)
			{
				return null;
			}
			JObject data = (JObject)JsonUtility.Parse(File.ReadAllText(FindFile(path, TextureExtension)));
			Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), (float?)data["pixelsPerUnit"] ?? 100f);
			_cache[path + ".sprite"] = sprite;
			return sprite;
		}

		private static void WithResolver(GameObject root, Action action)
		{
			Func<JToken, Type, Object> previous = JsonUtility.objectResolver;
			JsonUtility.objectResolver = (token, type) => Resolve(token, type, root);
			try
			{
				action();
			}
			finally
			{
				JsonUtility.objectResolver = previous;
			}
		}

		private static Object Resolve(JToken token, Type type, GameObject root)
		{
			JObject o = token as JObject;
			if (o == null)
			{
				return null;
			}
			if (o["asset"] != null)
			{
				return Load((string)o["asset"], type);
			}
			if (o["ref"] == null || root == null)
			{
				return null;
			}
			string refPath = (string)o["ref"];
			Transform t = string.IsNullOrEmpty(refPath) ? root.transform : root.transform.Find(refPath);
			if (t == null)
			{
				return null;
			}
			string componentName = (string)o["component"];
			if (componentName != null)
			{
				foreach (Component c in t.gameObject._components)
				{
					if (c.GetType().Name == componentName || c.GetType().FullName == componentName)
					{
						return type.IsInstanceOfType(c) ? c : null;
					}
				}
				return null;
			}
			if (type.IsInstanceOfType(t.gameObject))
			{
				return t.gameObject;
			}
			return typeof(Component).IsAssignableFrom(type) ? t.gameObject.GetComponent(type) : null;
		}

		private static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Type found;
			if (_types.TryGetValue(name, out found))
			{
				return found;
			}
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.FullName == name || (found == null && t.Name == name)))
					{
						found = t;
						if (t.FullName == name)
						{
							break;
						}
					}
				}
				if (found != null && found.FullName == name)
				{
					break;
				}
			}
			_types[name] = found;
			return found;
		}
	}
}
