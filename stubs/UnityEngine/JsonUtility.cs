// Part of the stand-in for the Unity engine: JsonUtility, JSON with Unity's serialization rules (via Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	// Unity's rules: the public and [SerializeField] fields (never properties) of the object and of its
	// [Serializable] field types, arrays and List<T>, enums as numbers; no dictionaries, no polymorphism.
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			if (obj == null)
			{
				return "";
			}
			return JsonConvert.SerializeObject(obj, Formatting.None, Settings);
		}

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			JToken token;
			try
			{
				token = Parse(json);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			object obj = Activator.CreateInstance(type, true);
			if (token.Type == JTokenType.Object)
			{
				obj = Populate((JObject)token, obj);
			}
			return obj;
		}

		internal static JToken Parse(string json)
		{
			using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				return JToken.ReadFrom(reader);
			}
		}

		// Fills the fields of obj named in data (engine objects in fields come from the resolver); returns obj.
		internal static object Populate(JObject data, object obj)
		{
			JsonSerializer serializer = JsonSerializer.Create(Settings);
			using (JsonReader reader = data.CreateReader())
			{
				reader.DateParseHandling = DateParseHandling.None;
				serializer.Populate(reader, obj);
			}
			FillNulls(obj, 0);
			return obj;
		}

		// As in the engine, serialized class fields are never left null after reading: they get empty values.
		private static void FillNulls(object obj, int depth)
		{
			if (obj == null || depth > 7 || (depth > 0 && obj is Object))
			{
				return;
			}
			foreach (FieldInfo f in Object.SerializedFields(obj.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(obj);
				if (value == null)
				{
					if (t.IsArray)
					{
						value = Array.CreateInstance(t.GetElementType(), 0);
					}
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					{
						value = Activator.CreateInstance(t);
					}
					else if (t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t))
					{
						value = CreateSerializable(t);
					}
					else
					{
						continue;
					}
					f.SetValue(obj, value);
				}
				if (t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t))
				{
					if (value is IList && !(value is Array && t.GetElementType().IsPrimitive))
					{
						foreach (object item in (IList)value)
						{
							FillNulls(item, depth + 1);
						}
					}
					else if (!(value is IList))
					{
						FillNulls(value, depth + 1);
					}
				}
			}
		}

		// As the engine does, a serialized class without a parameterless constructor is made without running one.
		internal static object CreateSerializable(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(t, true);
			}
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		// Set while Resources reads an asset: turns {"ref": ...} / {"asset": ...} into engine objects.
		[ThreadStatic]
		internal static Func<JToken, Type, Object> objectResolver;

		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			Converters = { new ObjectReferenceConverter() },
			DateParseHandling = DateParseHandling.None,
			NullValueHandling = NullValueHandling.Ignore,
			MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
			TypeNameHandling = TypeNameHandling.None,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		};

		private sealed class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				foreach (FieldInfo f in Object.SerializedFields(objectType))
				{
					members.Add(f);
				}
				// Engine components are described by their properties (size, radius, color, sprite, ...).
				if (typeof(Component).IsAssignableFrom(objectType) && objectType.Namespace == "UnityEngine")
				{
					members.Clear();
					foreach (PropertyInfo p in objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
					{
						if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.Name != "name" && p.Name != "tag")
						{
							members.Add(p);
						}
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				property.Ignored = false;
				property.PropertyName = member.Name;
				Type t = property.PropertyType;
				if (t == typeof(string) || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
				{
					property.ValueProvider = new EmptyForNullValueProvider(property.ValueProvider, t);
				}
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				contract.MemberSerialization = MemberSerialization.Fields;
				if (!objectType.IsAbstract && !objectType.IsInterface)
				{
					contract.DefaultCreator = () => CreateSerializable(objectType);
					contract.DefaultCreatorNonPublic = false;
				}
				return contract;
			}
		}

		// The engine writes a null string as "" and a null array or list as [].
		private sealed class EmptyForNullValueProvider : IValueProvider
		{
			private readonly IValueProvider _inner;
			private readonly Type _type;

			public EmptyForNullValueProvider(IValueProvider inner, Type type)
			{
				_inner = inner;
				_type = type;
			}

			public object GetValue(object target)
			{
				object value = _inner.GetValue(target);
				if (value != null)
				{
					return value;
				}
				if (_type == typeof(string))
				{
					return "";
				}
				return _type.IsArray ? Array.CreateInstance(_type.GetElementType(), 0) : Activator.CreateInstance(_type);
			}

			public void SetValue(object target, object value)
			{
				_inner.SetValue(target, value);
			}
		}

		// An engine object in a field is written as its instance id; reading one takes the resolver, if any.
		private sealed class ObjectReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return typeof(Object).IsAssignableFrom(objectType);
			}

			public override bool CanRead { get { return true; } }

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JToken token = JToken.Load(reader);
				Func<JToken, Type, Object> resolver = objectResolver;
				if (token.Type == JTokenType.Null || resolver == null)
				{
					return null;
				}
				return resolver(token, objectType);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteStartObject();
				writer.WritePropertyName("instanceID");
				writer.WriteValue(Object.IsNull((Object)value) ? 0 : ((Object)value).GetInstanceID());
				writer.WriteEndObject();
			}
		}
	}
}
