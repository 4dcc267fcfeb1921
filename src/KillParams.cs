/// <summary>
/// How a kill came about. KillReport names the same enum as KillType.
/// </summary>
public static class KillParams {
	public enum KillType {
		GUN,
		KNIFE,
		GRENADE,
		MINE,
		WALL,
		TURRET,
		LASERFENCE
	}
}
