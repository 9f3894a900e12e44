// the order of the flashlight screen's mode buttons (FlashlightScreenData.currentGameMode)
public enum GameMode
{
	NORMAL,
	HARD_MODE,
	BOSS_RUSH,
	SINGLE_ROOM,
	SINGLE_BOSS
}
