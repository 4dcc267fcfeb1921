using UnityEngine;

/// <summary>
/// ShareSnapshot's twin for the best result: it builds and renders the same way through its own
/// camera, and keeps the best result in PlayerPrefs "highScoreInfo", which both read back.
/// </summary>
public class HighScoreSnapshot : ShareSnapshot
{
	private static HighScoreSnapshot _highScoreInstance;

	public static new HighScoreSnapshot Instance()
	{
		return _highScoreInstance;
	}

	void Awake()
	{
		_highScoreInstance = this;
		DontDestroyOnLoad(this.gameObject);
	}

	public void SaveInfo(string headId, string[] baseClothingIds, Clothing.ClothingComboDescriptor[] armor, Gun.GunDescriptor[] guns, int rank)
	{
		ShareInfo info = new ShareInfo();
		info.rank = rank;
		info.headId = headId;
		info.baseClothingIds = baseClothingIds;
		info.armor = armor;
		info.guns = guns;
		PlayerPrefs.SetString("highScoreInfo", JsonUtility.ToJson(info));
		highestRank = rank;
	}
}
