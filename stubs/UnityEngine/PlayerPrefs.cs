// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file at PlayerPrefs.path, loaded on first use and written by Save.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public static class PlayerPrefs {
	public static string path = "playerprefs.json";
	// Each value is stored with its kind: "i:5", "s:text".
	internal static Dictionary<string, string> prefs;

	static Dictionary<string, string> Prefs => prefs ??= File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

	static string Get(string key, char kind) => Prefs.TryGetValue(key, out string v) && v[0] == kind ? v.Substring(2) : null;

	public static bool HasKey(string key) => Prefs.ContainsKey(key);
	public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
	public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
	public static void SetInt(string key, int value) { Prefs[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
	public static void SetString(string key, string value) { Prefs[key] = "s:" + value; }
	public static void DeleteKey(string key) { Prefs.Remove(key); }
	public static void Save() { File.WriteAllText(path, JsonSerializer.Serialize(Prefs)); }
}
