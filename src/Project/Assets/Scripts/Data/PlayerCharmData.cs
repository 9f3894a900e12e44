/*
 * Keeps one CharmState per charm in the game data, plus charm points starting at 3. initialize
 * first deletes states whose id no longer exists, then adds a state for each new charm and
 * initializes every state, old or new; GetCharmState returns the first state with the key, or
 * null.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;

[Serializable]
public class PlayerCharmData
{
	public const int STARTING_CP = 3;

	public List<CharmState> charmStates;
	//charm points: how much a flashlight can equip
	public int cp;

	public PlayerCharmData()
	{
		charmStates = new List<CharmState>();
		cp = STARTING_CP;
	}

	public void initialize()
	{
		List<GDECharmData> charmDatas = GDEDataManager.GetAllItems<GDECharmData>();
		charmStates.RemoveAll(x => charmDatas.Find(y => y.Key == x.id) == null);

		for (int i = 0; i < charmDatas.Count; i++)
		{
			CharmState state = GetCharmState(charmDatas[i].Key);
			if (state == null)
			{
				state = new CharmState();
				state.setId(charmDatas[i].Key);
				charmStates.Add(state);
			}
			state.initialize();
		}
	}

	public CharmState GetCharmState(string p_key)
	{
		return charmStates.Find(x => x.id == p_key);
	}
}
