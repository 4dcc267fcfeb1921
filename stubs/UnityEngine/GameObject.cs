// Stand-in for the Unity engine: GameObject (components, activation, tags and layers, messages, finding by name and tag).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object {
	internal List<Component> comps = new List<Component>();
	internal bool self = true, asset, kept;
	public int layer;
	/// <summary>
	/// Any string can be stored as a tag here; Unity throws when a tag is set that is not defined
	/// in the project.
	/// </summary>
	public string tag = "Untagged";
	public bool isStatic;

	public GameObject(string name) {
		this.name = name;
		comps.Add(new Transform { go = this });
		Engine.objects.Add(this);
	}

	public Transform transform => (Transform)comps[0];
	public GameObject gameObject => this;
	public bool activeSelf => self;
	public bool activeInHierarchy => self && (transform.p == null || transform.p.go.activeInHierarchy);
	public bool active { get => activeInHierarchy; set => SetActive(value); }

	public void SetActive(bool value) {
		if (self == value) return;
		self = value;
		Refresh();
	}

	public void SetActiveRecursively(bool state) {
		foreach (Transform t in GetComponentsInChildren<Transform>(true)) t.go.self = state;
		Refresh();
	}

	// Awake, OnEnable or OnDisable down the hierarchy as its activation now asks.
	internal void Refresh() {
		if (dead) return;
		foreach (Component c in comps.ToArray()) c.Refresh();
		foreach (Transform k in transform.kids.ToArray()) k.go.Refresh();
	}

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(Type type) {
		Component c = (Component)Activator.CreateInstance(type, true);
		c.go = this;
		if (c is Transform t) {
			t.Take(transform);
			comps[0] = t;
		} else comps.Add(c);
		c.Refresh();
		return c;
	}

	public T GetComponent<T>() {
		foreach (Component c in comps) if (c is T t) return t;
		return default;
	}
	public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

	public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
		List<T> found = new List<T>();
		Down(this, includeInactive, found);
		return found.ToArray();
	}
	static void Down<T>(GameObject g, bool includeInactive, List<T> found) {
		if (!includeInactive && !g.activeInHierarchy) return;
		found.AddRange(g.comps.OfType<T>());
		foreach (Transform k in g.transform.kids) Down(k.go, includeInactive, found);
	}

	public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
	public T[] GetComponentsInParent<T>(bool includeInactive = false) {
		List<T> found = new List<T>();
		for (Transform t = transform; t != null; t = t.p) if (includeInactive || t.go.activeInHierarchy) found.AddRange(t.go.comps.OfType<T>());
		return found.ToArray();
	}

	public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
		if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}

	public static GameObject Find(string name) {
		string[] path = name.TrimStart('/').Split('/');
		foreach (GameObject g in Engine.objects) {
			if (g.name != path[0] || !g.activeInHierarchy || name[0] == '/' && g.transform.p != null) continue;
			Transform t = path.Length > 1 ? g.transform.Find(string.Join("/", path, 1, path.Length - 1)) : g.transform;
			if (t != null && t.go.activeInHierarchy) return t.go;
		}
		return null;
	}

	/// <summary>
	/// A tag that no active object carries gives null here, unlike Unity, which throws when the tag
	/// is not defined in the project.
	/// </summary>
	public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
