/*
 * Shows a text message and hides its own object 3 seconds after each enable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ObjectiveMessage : MonoBehaviour {
	[SerializeField]
	Text text;

	public void SetText(string msg) {
		text.text = msg;
	}

	void OnEnable() {
		StartCoroutine (WaitThenDisable ());
	}

	IEnumerator WaitThenDisable() {
		yield return new WaitForSeconds (3);
		gameObject.SetActive (false);
	}
}
