/// <summary>
/// Every sound the game plays through SoundManager.
/// </summary>
public enum GameSound {
	Menu_Back,
	Menu_Forward,
	Menu_Switch,
	Menu_Error,
	Menu_TitleSound,
	Menu_Coin_ChaChing,
	Menu_DailyPrize,
	Menu_Results_First,
	Menu_Results_Regular,
	Menu_TrophyAward,
	Tutorial_ShortBeep,
	Tutorial_LongBeep,
	Gameplay_MatchEnd,
	Gameplay_Pickup_SMG,
	Gameplay_Pickup_SHOTGUN,
	Gameplay_Pickup_RIFLE,
	Gameplay_Grenade_Throw,
	Gameplay_Grenade_Bounce,
	Gameplay_Water_Splash
}
