using System;
using System.Reflection;
using UnityEngine;

// Builds objects the way a scene file holds them: named objects, their components and serialized
// values. Art and layout references left unset are filled with blank objects, and unset arrays,
// strings and curves get the empty values the serializer gives them.
public static class Scene
{
	public static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
		}
		go.SetActive(active);
		return go;
	}

	// Adds a component and sets its serialized values, given as name, value pairs.
	public static T Add<T>(GameObject go, params object[] values) where T : Component
	{
		T c = go.AddComponent<T>();
		for (int i = 0; i < values.Length; i += 2)
		{
			Set(c, (string)values[i], values[i + 1]);
		}
		return c;
	}

	public static T New<T>(string name, GameObject parent, params object[] values) where T : Component
	{
		return Add<T>(Obj(name, parent), values);
	}

	public static void Set(object target, string name, object value)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, flags);
			PropertyInfo p = f == null ? t.GetProperty(name, flags) : null;
			if (f != null || p != null)
			{
				if (f != null) f.SetValue(target, value); else p.SetValue(target, value);
				return;
			}
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}

	// n blank objects, for an array whose length is data.
	public static GameObject[] Blanks(GameObject parent, string name, int n)
	{
		GameObject[] blanks = new GameObject[n];
		for (int i = 0; i < n; i++)
		{
			blanks[i] = Obj(name + i, parent, false);
		}
		return blanks;
	}

	public static T[] Blanks<T>(GameObject parent, string name, int n) where T : Component
	{
		return Array.ConvertAll(Blanks(parent, name, n), g => { g.SetActive(true); return g.AddComponent<T>(); });
	}

	// Registers a prefab (an asset: never woken, not found) once its blanks are filled.
	public static GameObject Prefab(string path, GameObject root)
	{
		Fill(root);
		Engine.RegisterPrefab(path, root);
		return root;
	}

	public static void Fill(GameObject root)
	{
		foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
		{
			if (b.GetType().Assembly == typeof(GameController).Assembly)
			{
				Fill(b);
			}
		}
	}

	// A menu's art lies on its screen.
	static void Fill(MonoBehaviour b)
	{
		GameObject owner = b is Menu menu && menu.menuObj != null ? menu.menuObj : b.gameObject;
		for (Type t = b.GetType(); t.Assembly == typeof(GameController).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetCustomAttribute<HideInInspector>() != null || f.GetValue(b) != null)
				{
					continue;
				}
				Type type = f.FieldType;
				object value = null;
				if (type == typeof(GameObject))
				{
					value = Obj(f.Name, owner, false);
				}
				else if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(GameObject).Assembly)
				{
					GameObject blank = Obj(f.Name, owner);
					value = type == typeof(Transform) ? blank.transform : blank.AddComponent(type);
				}
				else if (type.IsArray)
				{
					value = Array.CreateInstance(type.GetElementType(), 0);
				}
				else if (type == typeof(string))
				{
					value = string.Empty;
				}
				else if (type == typeof(AnimationCurve))
				{
					value = new AnimationCurve();
				}
				else if (type == typeof(Material))
				{
					value = new Material();
				}
				else if (type == typeof(RenderTexture))
				{
					value = new RenderTexture(256, 256, 0);
				}
				f.SetValue(b, value);
			}
		}
	}
}
