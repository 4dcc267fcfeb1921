/// <summary>
/// What an UpdateMatchScoreboard RPC does with its entry.
/// </summary>
public enum ScoreboardOp {
	UpdateScores,
	Remove
}
