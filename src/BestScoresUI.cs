using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start menu's best scores: the running high score, its level, the trophy reached and the
/// best rank ("--" for none).
/// </summary>
public class BestScoresUI : MonoBehaviour {
	[SerializeField] private Text scoreText;
	[SerializeField] private Text levelText;
	[SerializeField] private Text rankText;
	[SerializeField] private GameObject[] trophies;

	public void OnEnable() {
		int highScore = PlayerPrefs.GetInt("highScore", 0);
		scoreText.text = highScore.ToString();
		levelText.text = GameController.XpToLevel(highScore).ToString();
		for (int i = 0; i < trophies.Length; i++)
			trophies[i].SetActive(i == TrophiesManager.trophyUnlocked);
		int rank = HighScoreSnapshot.highestRank;
		rankText.text = (rank < 1 || rank == 1000) ? "--" : rank.OrdinalSuffix();
	}
}
