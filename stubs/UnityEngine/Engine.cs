// Stand-in for the Unity engine: the player loop (frames, callbacks, destroys, scene loads), driven by the start program and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine {
	public static float deltaTime = 1f / 30f;
	public static event Action onReset;
	public static event Action beforeUpdate;

	internal static List<GameObject> objects = new List<GameObject>();
	internal static List<Coroutine> coroutines = new List<Coroutine>();
	internal static List<(Object o, double t)> destroys = new List<(Object, double)>();
	internal static int holding;
	internal static string level;
	static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
	static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	internal static Dictionary<int, string> layers;
	static HashSet<KeyCode> keys = new HashSet<KeyCode>();
	static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

	static Engine() { ResetLayers(); }

	static void ResetLayers() {
		layers = new Dictionary<int, string> { [0] = "Default", [1] = "TransparentFX", [2] = "Ignore Raycast", [4] = "Water", [5] = "UI" };
	}

	public static void Reset() {
		foreach (GameObject g in objects) foreach (Component c in g.comps) c.dead = g.dead = true;
		objects.Clear();
		coroutines.Clear();
		destroys.Clear();
		scenes.Clear();
		prefabs.Clear();
		keys.Clear();
		level = null;
		holding = 0;
		ResetLayers();
		Time.t = Time.ut = 0;
		Time.frameCount = 0;
		Time.timeScale = 1f;
		Input.up.Clear();
		Physics.Clear();
		UI.Graphic.dirty.Clear();
		RenderTexture.active = null;
		AudioListener.volume = 1f;
		Application.openedUrls.Clear();
		PlayerPrefs.prefs = null;
		onReset?.Invoke();
	}

	public static void Build(Action build) {
		holding++;
		try { build(); } finally { holding--; }
		if (holding == 0) foreach (GameObject g in objects.ToArray()) foreach (Component c in g.comps.ToArray()) c.Refresh();
	}

	public static void RegisterScene(string name, Action build) { scenes[name] = build; }

	public static void RegisterPrefab(string path, GameObject prefab) {
		foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true)) {
			t.go.asset = true;
			objects.Remove(t.go);
		}
		prefabs[path] = prefab;
	}

	public static GameObject Prefab(string path) => prefabs.TryGetValue(path, out GameObject g) ? g : null;

	public static void AddLayer(int index, string name) { layers[index] = name; }

	public static void KeyUp(KeyCode key) { keys.Add(key); }

	public static void Step() {
		Time.frameCount++;
		Time.ut += deltaTime;
		Time.t += Time.deltaTime;
		WWW.Settle(Time.ut);
		Input.up = keys;
		keys = new HashSet<KeyCode>();
		// No FixedUpdate is ever called on behaviours, though Unity calls it at fixed steps ahead
		// of Update.
		Physics.Simulate();
		beforeUpdate?.Invoke();
		foreach (MonoBehaviour b in Behaviours()) if (b.on && !b.started) { b.started = true; Call(b, "Start"); }
		foreach (MonoBehaviour b in Behaviours()) if (b.on && b.started) Call(b, "Update");
		RunCoroutines(false);
		foreach (Animator a in objects.SelectMany(g => g.comps).OfType<Animator>().ToArray()) a.Tick();
		foreach (MonoBehaviour b in Behaviours()) if (b.on && b.started) Call(b, "LateUpdate");
		RunCoroutines(true);
		UI.Graphic.Rebuild();
		List<(Object o, double t)> due = destroys.FindAll(d => d.t <= Time.t);
		destroys.RemoveAll(d => d.t <= Time.t);
		foreach ((Object o, double t) d in due) Kill(d.o);
		if (level != null) {
			string name = level;
			level = null;
			foreach (GameObject g in objects.ToArray()) if (g.transform.p == null && !g.kept) Kill(g);
			if (scenes.TryGetValue(name, out Action build)) Build(build);
			else Debug.LogError("Scene '" + name + "' couldn't be loaded.");
		}
	}

	public static void Run(float seconds) {
		double end = Time.ut + seconds - 1e-6;
		while (Time.ut < end) Step();
	}

	public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

	public static void Quit() {
		Broadcast("OnApplicationQuit", null);
		PlayerPrefs.Save();
	}

	static void Broadcast(string message, object arg) {
		foreach (MonoBehaviour b in Behaviours()) if (b.awake) Call(b, message, arg);
	}

	internal static MonoBehaviour[] Behaviours() => objects.SelectMany(g => g.comps).OfType<MonoBehaviour>().ToArray();

	static void RunCoroutines(bool endOfFrame) {
		foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.Ready(endOfFrame)) c.Step();
		coroutines.RemoveAll(c => c.done);
	}

	internal static void StopCoroutines(MonoBehaviour b) {
		foreach (Coroutine c in coroutines) if (c.owner == (object)b) c.done = true;
	}

	// The most derived method of that name taking no argument or one (public or not), as the engine finds messages.
	internal static MethodInfo Method(Type type, string name) {
		if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
		for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
		return methods[(type, name)] = m;
	}

	internal static bool Call(MonoBehaviour b, string name, object arg = null) {
		MethodInfo m = Method(b.GetType(), name);
		if (m == null) return false;
		try { if (m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }) is System.Collections.IEnumerator e) b.StartCoroutine(e); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		catch (ArgumentException e) { Debug.LogException(e); }
		return true;
	}

	internal static bool Send(GameObject g, string name, object arg) {
		bool found = false;
		foreach (MonoBehaviour b in g.comps.OfType<MonoBehaviour>().ToArray()) found |= Call(b, name, arg);
		return found;
	}

	internal static void Kill(Object o) {
		if (o is null || o.dead) return;
		if (o is GameObject g) {
			Component[] all = g.GetComponentsInChildren<Component>(true);
			foreach (Component c in all) if (c is MonoBehaviour b && b.on) { b.on = false; Call(b, "OnDisable"); }
			foreach (Component c in all) if (c is MonoBehaviour b && b.awake) Call(b, "OnDestroy");
			g.transform.p?.kids.Remove(g.transform);
			foreach (Component c in all) {
				c.dead = c.go.dead = true;
				objects.Remove(c.go);
			}
		} else if (o is Component c) {
			if (c is MonoBehaviour b) {
				if (b.on) { b.on = false; Call(b, "OnDisable"); }
				if (b.awake) Call(b, "OnDestroy");
			}
			c.dead = true;
			c.go.comps.Remove(c);
		} else o.dead = true;
		foreach (Coroutine c in coroutines) if (c.owner.dead) c.done = true;
	}
}

public static class Time {
	internal static double t, ut;
	public static float time => (float)t;
	/// <summary>
	/// Each frame counts a fixed Engine.deltaTime, scaled by timeScale, where Unity measures the
	/// real length of the frame.
	/// </summary>
	public static float deltaTime => Engine.deltaTime * timeScale;
	/// <summary>
	/// This advances by Engine.deltaTime per Step rather than by wall-clock time.
	/// </summary>
	public static float realtimeSinceStartup => (float)ut;
	public static float timeScale = 1f;
	public static int frameCount { get; internal set; }
}
