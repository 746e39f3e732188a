// Stand-in for UnityEngine.JsonUtility and ISerializationCallbackReceiver (Unity engine, not served here), on
// Newtonsoft.Json with Unity's rules: public fields and [SerializeField] private fields, no properties, no
// static/readonly/[NonSerialized] fields, no dictionaries, interfaces, delegates or engine-object references, field
// classes only if [Serializable]; enums as ints; a null string, list or [Serializable] class field is written as "",
// [] or an object of defaults; OnBeforeSerialize/OnAfterDeserialize are called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new UnityContractResolver() };

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) =>
			obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			return JsonConvert.DeserializeObject(json, type, s_Settings);
		}

		sealed class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var fields = new List<MemberInfo>();
				for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
					fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)));
				return fields;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var c = base.CreateObjectContract(objectType);
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return c;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				p.ObjectCreationHandling = ObjectCreationHandling.Replace;
				p.ValueProvider = new NullAsEmpty(p.ValueProvider, ((FieldInfo)member).FieldType);
				return p;
			}

			static bool Serializable(Type t)
			{
				if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
				if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
				// Fields that reference engine objects are dropped here, while Unity's JsonUtility
				// writes such a reference as an object holding its instanceID.
				if (typeof(Object).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || typeof(IEnumerable).IsAssignableFrom(t) || t.IsGenericType) return false;
				return t.IsDefined(typeof(SerializableAttribute)) || t.Namespace == "UnityEngine";
			}
		}

		sealed class NullAsEmpty : IValueProvider
		{
			readonly IValueProvider m_Inner;
			readonly Type m_Type;
			public NullAsEmpty(IValueProvider inner, Type type) { m_Inner = inner; m_Type = type; }
			public void SetValue(object target, object value) => m_Inner.SetValue(target, value);
			public object GetValue(object target)
			{
				var v = m_Inner.GetValue(target);
				if (v != null) return v;
				if (m_Type == typeof(string)) return "";
				if (m_Type.IsArray) return Array.CreateInstance(m_Type.GetElementType(), 0);
				return Activator.CreateInstance(m_Type, true);
			}
		}
	}
}
