/*
 * Small serializable records of where each menu screen was left: page, game mode, level, boss,
 * charm and cart indices, all starting at zero.
 */
using System;

[Serializable]
public class FlashlightScreenData
{
	public int currentPage;
	//0 normal, 1 hard mode, 2 boss rush, 3 single room, 4 single boss
	public int currentGameMode;
}

[Serializable]
public class LevelSelectMenuData
{
	public int currentLevelIndex;
	public int currentBossIndex;
}

[Serializable]
public class CharmMenuData
{
	public int currentPage;
	public int currentCharmIndex;
}

[Serializable]
public class PauseScreenData
{
	public int currentPage;
}

[Serializable]
public class IAPStoreScreenData
{
	public int currentCart;
}
