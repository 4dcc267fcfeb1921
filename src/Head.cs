using UnityEngine;

/// <summary>
/// A character's head, with a normal face and a shooting face.
/// </summary>
public class Head : MonoBehaviour
{
	public string id;
	public bool male;
	public Color skinColor;
	// Set when the face is chosen before Start (snapshots), so Start keeps it.
	public bool skipNormalStart;

	[SerializeField] private GameObject normalFace;
	[SerializeField] private GameObject shootingFace;

	public static Head Create(string id)
	{
		return Instantiate(PrefabFactory.Instance().HeadPrefab(id));
	}

	public static string SelectedHeadId()
	{
		return GameController.defaultHeadId;
	}

	void Start()
	{
		if (!skipNormalStart)
			ShowShooting(false);
	}

	public void ShowShooting(bool shooting)
	{
		normalFace.SetActive(!shooting);
		shootingFace.SetActive(shooting);
	}
}
