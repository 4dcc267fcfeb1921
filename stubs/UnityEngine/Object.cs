// Stand-in for the Unity engine: the base Object (a destroyed one equals null), and creating, cloning, finding and destroying objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object {
	static int ids;
	[NonSerialized] int id = ++ids;
	[NonSerialized] internal bool dead;
	[NonSerialized] string objectName = "";

	public virtual string name { get => objectName; set => objectName = value; }
	public int GetInstanceID() => id;
	public override string ToString() => name + " (" + GetType().FullName + ")";
	public override bool Equals(object o) => this == o as Object;
	public override int GetHashCode() => id;

	public static bool operator ==(Object a, Object b) => a is null ? b is null || b.dead : b is null ? a.dead : ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public static implicit operator bool(Object o) => o != null;

	public static void Destroy(Object obj, float t = 0f) {
		if (obj is not null) Engine.destroys.Add((obj, Time.t + t));
	}

	public static void DontDestroyOnLoad(Object obj) {
		GameObject g = obj as GameObject ?? ((Component)obj).gameObject;
		// The stub marks the root of any object it is given. Unity keeps only root GameObjects or
		// components on them, and for anything else it logs a warning and does not keep it.
		g.transform.root.gameObject.kept = true;
	}

	public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
	public static Object FindObjectOfType(Type type) {
		Object[] all = FindObjectsOfType(type);
		return all.Length > 0 ? all[0] : null;
	}
	public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
	public static Object[] FindObjectsOfType(Type type) {
		List<Object> found = new List<Object>();
		// Only components are collected, so asking for GameObject gives an empty array here. Unity
		// returns the active GameObjects for that type.
		foreach (GameObject g in Engine.objects)
			if (g.activeInHierarchy) foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) found.Add(c);
		return found.ToArray();
	}

	public static Object Instantiate(Object original) => Clone(original, null, null);
	public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, null);
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, (position, rotation));
	public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
	public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

	// Copies the hierarchy with its components; references into the copied hierarchy point at the copy.
	// Under a parent the copy keeps the original's local place; else it goes where asked, or where the original is.
	static Object Clone(Object original, Transform parent, (Vector3 position, Quaternion rotation)? at) {
		if (original is Material m) return new Material(m);
		// A null original throws a NullReferenceException here rather than Unity's
		// ArgumentException. An original that is not a Material, GameObject or Component fails
		// this cast, where Unity copies it, as it does for a ScriptableObject.
		GameObject source = original as GameObject ?? ((Component)original).gameObject;
		Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		GameObject copy;
		Engine.holding++;
		try {
			copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map) if (p.Key is Component) CopyFields(p.Key, p.Value, map);
			if (parent != null) copy.transform.SetParent(parent, false);
			else {
				copy.transform.position = at?.position ?? source.transform.position;
				copy.transform.rotation = at?.rotation ?? source.transform.rotation;
			}
		} finally { Engine.holding--; }
		copy.Refresh();
		return map[original];
	}

	static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
		GameObject g = new GameObject(source.name) { layer = source.layer, tag = source.tag };
		g.self = source.self;
		map[source] = g;
		foreach (Component c in source.comps) map[c] = c.GetType() == typeof(Transform) ? g.transform : g.AddComponent(c.GetType());
		if (parent != null) {
			g.transform.p = parent;
			parent.kids.Add(g.transform);
		}
		foreach (Transform k in source.transform.kids) CloneTree(k.go, g.transform, map);
		return g;
	}

	internal static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
		for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (Serialized(f, true)) f.SetValue(to, CopyValue(f.GetValue(from), map));
	}

	static object CopyValue(object v, Dictionary<Object, Object> map) {
		switch (v) {
			case null: return null;
			case Object o: return map.TryGetValue(o, out Object n) ? n : o;
			case Array a:
				Array copy = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			case IList l:
				IList list = (IList)Activator.CreateInstance(l.GetType());
				foreach (object e in l) list.Add(CopyValue(e, map));
				return list;
			case IDictionary d:
				IDictionary dict = (IDictionary)Activator.CreateInstance(d.GetType());
				foreach (DictionaryEntry e in d) dict[e.Key] = CopyValue(e.Value, map);
				return dict;
		}
		if (v.GetType().IsValueType || !OwnSerializable(v.GetType())) return v;
		object c = Activator.CreateInstance(v.GetType(), true);
		CopyFields(v, c, map);
		return c;
	}

	// Engine state is copied whole (less [NonSerialized] bookkeeping); a game's fields as the engine serializes them.
	internal static bool Serialized(FieldInfo f, bool engineWhole) {
		if (f.IsDefined(typeof(NonSerializedAttribute))) return false;
		if (engineWhole && f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
		return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);
	}

	internal static bool Serializable(Type t) {
		if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || OwnSerializable(t);
	}

	static bool OwnSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
}

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
public class AddComponentMenu : Attribute {
	public AddComponentMenu(string menuName) { }
}
