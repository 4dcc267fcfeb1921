/// <summary>
/// Bot skill, in rising order: AIController compares levels with >= and >.
/// </summary>
public enum Difficulty {
	EASY,
	MEDIUM,
	HARD,
	PRO
}
