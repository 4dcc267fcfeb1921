/// <summary>
/// One line of the match scoreboard. A struct: MatchManager copies an entry out of its list, edits
/// it and writes it back. aiPhotonViewId is negative for a human player.
/// </summary>
public struct ScoreboardEntry {
	public PhotonPlayer player;
	public int aiPhotonViewId;
	public int xp;
	public int kills;
	public int deaths;
	public string name;
	public int ping;
	public int performanceRating;
}
