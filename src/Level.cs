/// <summary>
/// Maps stored in a room's "map" property; HostLevel rotates the first three and the tutorial is 4.
/// </summary>
public enum Level {
	MAP1,
	MAP2,
	MAP3,
	TUTORIAL = 4,
	COUNT
}
