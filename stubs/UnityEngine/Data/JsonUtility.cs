// Stand-in for UnityEngine's JsonUtility (Unity engine): JSON by Unity's serialization rules. Serialized are the
// public and [SerializeField] fields (base class first; not static, readonly or [NonSerialized]) whose type is a
// primitive, string, enum (as its number), [Serializable] class or struct (Vector2/3, Color, ... included),
// or an array / List<T> of those (not of arrays or lists). Properties, dictionaries and other System types are left out;
// so are UnityEngine.Object references. A null string is written as "", a null list as [], a null class as a default one.
// Reading leaves fields whose keys are missing at the values the constructor gave them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			var sb = new StringBuilder();
			WriteObject(sb, obj, obj.GetType(), 0);
			return sb.ToString();
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			try
			{
				// Unity's FromJson throws when T derives from MonoBehaviour or ScriptableObject;
				// this stub builds such a T with Create and fills its fields like any other class.
				using (JsonDocument doc = JsonDocument.Parse(json))
					return (T)ReadObject(doc.RootElement, typeof(T), Create(typeof(T)));
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			var chain = new List<Type>();
			for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType) chain.Insert(0, b);
			foreach (Type b in chain)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly
						&& !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType, true))
						yield return f;
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		static bool IsSerializable(Type t, bool allowList)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			Type e = ElementType(t);
			if (e != null) return allowList && IsSerializable(e, false);
			if (t.IsArray || t.IsAbstract || typeof(Object).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		static void WriteObject(StringBuilder sb, object obj, Type t, int depth)
		{
			sb.Append('{');
			if (depth <= MaxDepth)
			{
				bool first = true;
				foreach (FieldInfo f in Fields(t))
				{
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, f.Name);
					sb.Append(':');
					WriteValue(sb, f.GetValue(obj), f.FieldType, depth);
				}
			}
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, object v, Type t, int depth)
		{
			Type e = ElementType(t);
			if (t == typeof(string)) WriteString(sb, (string)v ?? "");
			else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
			else if (t.IsEnum) sb.Append(Convert.ToInt64(v).ToString(Inv));
			else if (t == typeof(float) || t == typeof(double))
			{
				double d = Convert.ToDouble(v);
				string s = t == typeof(float) ? ((float)v).ToString("R", Inv) : d.ToString("R", Inv);
				if (double.IsNaN(d) || double.IsInfinity(d)) WriteString(sb, s);
				else sb.Append(s).Append(s.IndexOf('.') < 0 && s.IndexOf('E') < 0 ? ".0" : "");
			}
			else if (t == typeof(char)) sb.Append((int)(char)v);
			else if (t.IsPrimitive) sb.Append(Convert.ToString(v, Inv));
			else if (e != null)
			{
				sb.Append('[');
				bool first = true;
				if (v != null)
					foreach (object item in (IEnumerable)v)
					{
						if (!first) sb.Append(',');
						first = false;
						WriteValue(sb, item, e, depth);
					}
				sb.Append(']');
			}
			else WriteObject(sb, v ?? Create(t), t, depth + 1);
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"').Append(JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value).Append('"');
		}

		static object ReadObject(JsonElement json, Type t, object target)
		{
			if (json.ValueKind != JsonValueKind.Object) return target;
			if (target == null) target = Create(t);
			foreach (FieldInfo f in Fields(t))
			{
				JsonElement v;
				if (json.TryGetProperty(f.Name, out v)) f.SetValue(target, ReadValue(v, f.FieldType, f.GetValue(target)));
			}
			return target;
		}

		static object ReadValue(JsonElement json, Type t, object current)
		{
			JsonValueKind k = json.ValueKind;
			Type e = ElementType(t);
			if (k == JsonValueKind.Null) return current;
			if (t == typeof(string)) return k == JsonValueKind.String ? json.GetString() : current;
			if (t == typeof(bool)) return k == JsonValueKind.True || k == JsonValueKind.False ? json.GetBoolean() : current;
			if (t.IsPrimitive || t.IsEnum)
			{
				long l;
				if (k == JsonValueKind.String) return Convert.ChangeType(double.Parse(json.GetString(), Inv), t);
				if (k != JsonValueKind.Number) return current;
				if (t.IsEnum) return Enum.ToObject(t, json.GetInt64());
				if (t == typeof(char)) return (char)json.GetInt32();
				if (t != typeof(float) && t != typeof(double) && json.TryGetInt64(out l)) return Convert.ChangeType(l, t);
				if (t == typeof(ulong)) return json.GetUInt64();
				return Convert.ChangeType(json.GetDouble(), t);
			}
			if (e != null)
			{
				if (k != JsonValueKind.Array) return current;
				var items = new List<object>();
				foreach (JsonElement x in json.EnumerateArray())
					items.Add(ReadValue(x, e, e.IsValueType ? Activator.CreateInstance(e) : null));
				if (t.IsArray)
				{
					Array arr = Array.CreateInstance(e, items.Count);
					for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
					return arr;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in items) list.Add(item);
				return list;
			}
			return ReadObject(json, t, current);
		}
	}
}
