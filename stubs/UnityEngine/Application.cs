// Stand-in for the Unity engine: Application (scene loads, URLs, platform, language), Debug to standard output, Input, Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine;

public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

public enum SystemLanguage { Unknown, Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Korean, Portuguese, Russian, Spanish }

public static class Application {
	public static List<string> openedUrls = new List<string>();
	public static RuntimePlatform platform = OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
	public static SystemLanguage systemLanguage = Language(CultureInfo.CurrentUICulture);
	public static int targetFrameRate = -1;

	// Loads at the end of the frame.
	public static void LoadLevel(string name) { Engine.level = name; }
	public static void OpenURL(string url) { openedUrls.Add(url); }

	static SystemLanguage Language(CultureInfo c) {
		while (!c.IsNeutralCulture && c.Parent != c) c = c.Parent;
		return Enum.TryParse(new string(c.EnglishName.Where(char.IsLetter).ToArray()), out SystemLanguage l) ? l : SystemLanguage.Unknown;
	}
}

public static class Debug {
	public static void Log(object message) { Console.WriteLine(message); }
	public static void LogFormat(string format, params object[] args) { Console.WriteLine(string.Format(CultureInfo.InvariantCulture, format, args)); }
	public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
}

public enum KeyCode { Escape = 27 }

// A key the host releases is up for the one frame after the release.
public static class Input {
	internal static HashSet<KeyCode> up = new HashSet<KeyCode>();
	public static bool GetKeyUp(KeyCode key) => up.Contains(key);
}

public static class Resources {
	// Every scene component of the type, active or not.
	public static T[] FindObjectsOfTypeAll<T>() where T : Component => Engine.objects.SelectMany(g => g.comps).OfType<T>().ToArray();
}
