using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen log: each message is printed to the console and added to the text in its colour.
/// </summary>
public class DebugWindow : MonoBehaviour {
	[SerializeField] private Text logText;

	private static DebugWindow instance;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static void PrintMessage(string message, Color color) {
		Debug.Log(message);
		if (instance != null)
			instance.logText.text += string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>\n", (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255), message);
	}
}
