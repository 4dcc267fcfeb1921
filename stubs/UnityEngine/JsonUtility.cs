// Stand-in for the Unity engine: JsonUtility over public and [SerializeField] fields (nested [Serializable] classes, arrays, lists, enums as numbers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine;

public static class JsonUtility {
	static IEnumerable<FieldInfo> Fields(Type t) {
		List<Type> chain = new List<Type>();
		for (; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
		return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => Object.Serialized(f, false) && !typeof(Object).IsAssignableFrom(f.FieldType));
	}

	public static string ToJson(object obj, bool prettyPrint = false) {
		if (obj == null) return "";
		StringBuilder s = new StringBuilder();
		Write(s, obj, obj.GetType(), prettyPrint ? "\n" : null);
		return s.ToString();
	}

	// nl is null for compact output, else the newline and indent of the current level.
	static void Write(StringBuilder s, object v, Type t, string nl) {
		string inner = nl == null ? null : nl + "    ", sep = nl == null ? ":" : ": ";
		if (t == typeof(string)) {
			s.Append('"');
			foreach (char c in (string)v ?? "") s.Append(c switch { '"' => "\\\"", '\\' => "\\\\", '\n' => "\\n", '\r' => "\\r", '\t' => "\\t", < ' ' => "\\u" + ((int)c).ToString("x4"), _ => c.ToString() });
			s.Append('"');
		} else if (t == typeof(bool)) s.Append((bool)v ? "true" : "false");
		else if (t == typeof(float) || t == typeof(double)) {
			string n = Convert.ToString(v, CultureInfo.InvariantCulture);
			s.Append(n.All(c => char.IsDigit(c) || c == '-') ? n + ".0" : n);
		} else if (t.IsEnum || t.IsPrimitive) s.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture));
		else if (t.IsArray || typeof(IList).IsAssignableFrom(t)) {
			Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
			IList items = (IList)v ?? Array.Empty<object>();
			s.Append('[');
			for (int i = 0; i < items.Count; i++) {
				s.Append(i > 0 ? "," : "").Append(inner);
				Write(s, items[i], e, inner);
			}
			s.Append(items.Count > 0 ? nl : "").Append(']');
		} else {
			v ??= Activator.CreateInstance(t, true);
			s.Append('{');
			bool first = true;
			foreach (FieldInfo f in Fields(t)) {
				s.Append(first ? "" : ",").Append(inner).Append('"').Append(f.Name).Append('"').Append(sep);
				Write(s, f.GetValue(v), f.FieldType, inner);
				first = false;
			}
			s.Append(first ? "" : nl).Append('}');
		}
	}

	public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

	/// <summary>
	/// Any type with a constructor is built here, MonoBehaviour and ScriptableObject types
	/// included. Unity throws an ArgumentException for those types and leaves them to
	/// FromJsonOverwrite.
	/// </summary>
	public static object FromJson(string json, Type type) => string.IsNullOrWhiteSpace(json) ? null : Read(Parse(json), type, null);

	public static void FromJsonOverwrite(string json, object objectToOverwrite) { Read(Parse(json), objectToOverwrite.GetType(), objectToOverwrite); }

	static JsonElement Parse(string json) {
		JsonDocument doc;
		try {
			doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
		} catch (JsonException e) {
			throw new ArgumentException("JSON parse error: " + e.Message);
		}
		if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
		return doc.RootElement;
	}

	// The value of e as type t; into keeps its fields that e does not name.
	static object Read(JsonElement e, Type t, object into) {
		switch (e.ValueKind) {
			case JsonValueKind.Null: return t.IsValueType ? into : null;
			case JsonValueKind.String when t == typeof(string): return e.GetString();
			case JsonValueKind.True or JsonValueKind.False when t == typeof(bool): return e.GetBoolean();
			case JsonValueKind.Number when t.IsEnum: return Enum.ToObject(t, e.GetInt64());
			case JsonValueKind.Number when t.IsPrimitive: return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
			case JsonValueKind.Array when t.IsArray || typeof(IList).IsAssignableFrom(t):
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				foreach (JsonElement x in e.EnumerateArray()) list.Add(Read(x, et, et.IsValueType ? Activator.CreateInstance(et) : null));
				if (!t.IsArray) return list;
				Array a = Array.CreateInstance(et, list.Count);
				list.CopyTo(a, 0);
				return a;
			case JsonValueKind.Object when !t.IsPrimitive && !t.IsArray && t != typeof(string):
				into ??= Activator.CreateInstance(t, true);
				foreach (FieldInfo f in Fields(t))
					if (e.TryGetProperty(f.Name, out JsonElement x)) f.SetValue(into, Read(x, f.FieldType, f.GetValue(into)));
				return into;
		}
		return into;
	}
}
