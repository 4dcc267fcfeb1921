using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A window telling the player what they got; its close button calls Close.
/// </summary>
public class ConfirmationWindow : MonoBehaviour {
	[SerializeField] private GameObject window;
	[SerializeField] private Text messageText;

	private static ConfirmationWindow instance;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static ConfirmationWindow Instance() {
		return instance;
	}

	public void Open(string message) {
		messageText.text = message;
		window.SetActive(true);
	}

	public void Close() {
		window.SetActive(false);
	}
}
