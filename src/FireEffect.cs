using UnityEngine;

/// <summary>
/// The muzzle flash of a gun: its flash object shows for a moment after each shot. Shots leave
/// from here.
/// </summary>
public class FireEffect : MonoBehaviour
{
	[SerializeField] private GameObject flash;
	[SerializeField] private float flashTime = 0.05f;

	private float hideTime;

	public void Show()
	{
		flash.SetActive(true);
		hideTime = Time.time + flashTime;
	}

	void Update()
	{
		if (flash.activeSelf && Time.time >= hideTime)
		{
			flash.SetActive(false);
		}
	}
}
