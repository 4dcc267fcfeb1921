/*
 * Plays a sheen animation at random intervals by toggling the animator's Swipe flag.
 */
using UnityEngine;
using System.Collections;

public class UISheen : MonoBehaviour {
	[SerializeField] private Animator anim;

	private float startDelay = 0;

	private void OnEnable() {
		//Randomize the start
		startDelay = Random.Range(1f, 3f);
		StartCoroutine(WaitTimer());
	}

	void Update()
	{
		if( anim.GetBool("Swipe") )
		{
		  StartCoroutine( WaitTimer() );
		}
	}

	private IEnumerator WaitTimer() {
		anim.SetBool("Swipe", false);
		// Waits in real time: 2–6 s on the first cycle, then 1–3 s. Update starts one new timer
		// per swipe because this clears Swipe immediately.
		yield return new WaitForSecondsRealtime(Random.Range(1f + startDelay, 3f + startDelay));
		startDelay = 0;
		anim.SetBool("Swipe", true);
	}
}
