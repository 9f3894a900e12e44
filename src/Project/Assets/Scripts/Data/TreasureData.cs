/*
 * Keeps one TreasureState per treasure in the game data: initialize removes states whose keys have
 * vanished and adds zeroed states for new keys, leaving existing counts intact; getTreasureState
 * returns the first match, or null.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;

[Serializable]
public class TreasureData
{
	public List<TreasureState> treasureStates;

	public TreasureData()
	{
		treasureStates = new List<TreasureState>();
	}

	public void initialize()
	{
		List<GDETreasureData> treasureDatas = GDEDataManager.GetAllItems<GDETreasureData>();
		treasureStates.RemoveAll(x => treasureDatas.Find(y => y.Key == x.id) == null);

		for (int i = 0; i < treasureDatas.Count; i++)
		{
			if (getTreasureState(treasureDatas[i].Key) == null)
			{
				treasureStates.Add(new TreasureState() { id = treasureDatas[i].Key });
			}
		}
	}

	public TreasureState getTreasureState(string p_key)
	{
		return treasureStates.Find(x => x.id == p_key);
	}
}

[Serializable]
public class TreasureState
{
	public string id;
	public int eatenCount;
	public bool isNew;
}
