/// <summary>
/// One value per menu screen; COUNT marks that none is open.
/// </summary>
public enum MenuType {
	START,
	CHARACTER,
	MP_JOIN,
	MP_MATCH_OVER,
	AR_SETUP,
	LEVEL_SELECT_SP,
	LEVEL_SELECT_MP,
	COUNT
}
