using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Escape key presses the active back button of highest priority (see GameController.Update).
/// </summary>
public class BackButton : MonoBehaviour {
	public int priority;

	public void Press() {
		GetComponent<Button>().onClick.Invoke();
	}
}
