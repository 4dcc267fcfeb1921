/*
 * Keeps one overlay alive across scene loads, reached through Instance(). Each Show* call passes a
 * prompt to Show, which activates exactly that one and deactivates the other three, so passing
 * null hides them all.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows at most one connection prompt at a time; the join failure prompt names the error code
/// (-1 when there is none).
/// </summary>
public class ConnectionOverlay : MonoBehaviour {
	[SerializeField] private GameObject connectingPrompt;
	[SerializeField] private GameObject loadingPrompt;
	[SerializeField] private GameObject connectivityPrompt;
	[SerializeField] private GameObject joinFailPrompt;
	[SerializeField] private Text joinFailText;

	private static ConnectionOverlay instance;

	void Awake() {
		// The latest Awake wins; Instance() gives null until one has run.
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static ConnectionOverlay Instance() {
		return instance;
	}

	private void Show(GameObject prompt) {
		connectingPrompt.SetActive(prompt == connectingPrompt);
		loadingPrompt.SetActive(prompt == loadingPrompt);
		connectivityPrompt.SetActive(prompt == connectivityPrompt);
		joinFailPrompt.SetActive(prompt == joinFailPrompt);
	}

	public void HideAll() {
		Show(null);
	}

	public void ShowConnectingPrompt() {
		Show(connectingPrompt);
	}

	public void ShowLoadingPrompt() {
		Show(loadingPrompt);
	}

	public void ShowConnectivityPrompt() {
		Show(connectivityPrompt);
	}

	public void ShowJoinFailPrompt(int code) {
		// The text is set before the prompt is activated, so it never appears showing an earlier
		// code.
		joinFailText.text = code.ToString();
		Show(joinFailPrompt);
	}
}
