using System;
using UnityEngine;

[Serializable]
public class LevelData
{
	public const int XP_PER_LEVEL = 500;

	public int level;
	public int xp;

	public LevelData()
	{
		level = 1;
		xp = 0;
	}

	public void initialize()
	{
		// Clamps loaded values so level is at least 1 and xp is never negative.
		level = Mathf.Max(level, 1);
		xp = Mathf.Max(xp, 0);
	}

	//xp needed to reach p_level from the level below; past the last level every loot box costs the same
	public int getXpNeededForLevel(int p_level)
	{
		if (p_level > GameSettings.MAX_LEVEL)
		{
			return GameSettings.LOOT_BOX_XP;
		}
		// Level 2 needs 500 and level 3 needs 1000; level 1 also gives 500 because of the Max.
		return XP_PER_LEVEL * Mathf.Max(p_level - 1, 1);
	}

	public void levelUp()
	{
		level++;
	}
}
