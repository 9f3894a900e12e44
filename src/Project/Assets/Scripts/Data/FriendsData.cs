/*
 * Keeps which friends the player has met, keyed by journal entry id. Initialize first adds a blank
 * state for any of the eleven friends that is missing. It then collects met ids from NPC flags, a
 * purchased Olly's Flashlight, purchased charm upgrades that spawn friends, and treasures eaten at
 * least once. Each collected friend not yet met is marked met. A friend marked met keeps its isNew
 * value on later runs.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;

[Serializable]
public class FriendsData
{
	public List<FriendState> friends;

	public FriendsData()
	{
		friends = new List<FriendState>();
	}

	//friends met before the journal kept them are found from the rest of the save
	public void Initialize(JournalData p_journal, NPCData p_npcs, PlayerCharmData p_charms, TreasureData p_treasures, List<FlashlightState> p_flashlights)
	{
		string[] ids = {
			GDEItemKeys.JournalEntry_Bunber, GDEItemKeys.JournalEntry_Churra, GDEItemKeys.JournalEntry_Firefly,
			GDEItemKeys.JournalEntry_Goober, GDEItemKeys.JournalEntry_Hector, GDEItemKeys.JournalEntry_Hopscotch,
			GDEItemKeys.JournalEntry_Mousse, GDEItemKeys.JournalEntry_Reaper, GDEItemKeys.JournalEntry_Talvanix,
			GDEItemKeys.JournalEntry_TheCandyKing, GDEItemKeys.JournalEntry_Zeke
		};
		for (int i = 0; i < ids.Length; i++)
		{
			if (GetFriend(ids[i]) == null)
			{
				friends.Add(new FriendState() { id = ids[i] });
			}
		}

		List<string> met = new List<string>();
		if (p_npcs.hectorState.met) met.Add(GDEItemKeys.JournalEntry_Hector);
		if (p_npcs.bunberState.met) met.Add(GDEItemKeys.JournalEntry_Bunber);
		if (p_npcs.talvanixState.met) met.Add(GDEItemKeys.JournalEntry_Talvanix);

		FlashlightState olly = p_flashlights.Find(x => x.id == GDEItemKeys.Flashlight_OllysFlashlight);
		// A purchased Olly's Flashlight also counts as meeting Talvanix.
		if (olly != null && olly.purchased) met.Add(GDEItemKeys.JournalEntry_Talvanix);

		for (int i = 0; i < p_charms.charmStates.Count; i++)
		{
			CharmState charm = p_charms.charmStates[i];
			// Only purchased charms are checked, at their current level; an unpurchased one, or
			// one with no upgrade data, is skipped.
			GDECharmUpgradesData upgrade = charm.purchased ? CharmUtils.getCharmUpgradeData(charm.id, charm.level) : null;
			if (upgrade == null) continue;
			if (upgrade.boobatSpawn) met.Add(GDEItemKeys.JournalEntry_Churra);
			if (upgrade.gooberSpawn) met.Add(GDEItemKeys.JournalEntry_Goober);
			if (upgrade.hopscotchSpawn) met.Add(GDEItemKeys.JournalEntry_Hopscotch);
			if (upgrade.talvanixSpawn) met.Add(GDEItemKeys.JournalEntry_Talvanix);
		}

		for (int i = 0; i < p_treasures.treasureStates.Count; i++)
		{
			// Only treasures eaten at least once count.
			if (p_treasures.treasureStates[i].eatenCount <= 0) continue;
			GDETreasureData treasure = new GDETreasureData(p_treasures.treasureStates[i].id);
			if (treasure.summonBunber) met.Add(GDEItemKeys.JournalEntry_Bunber);
			if (treasure.summonFirefly) met.Add(GDEItemKeys.JournalEntry_Firefly);
			if (treasure.summonMousse) met.Add(GDEItemKeys.JournalEntry_Mousse);
			if (treasure.summonReaper) met.Add(GDEItemKeys.JournalEntry_Reaper);
			if (treasure.summonZeke) met.Add(GDEItemKeys.JournalEntry_Zeke);
		}

		// met may hold the same id more than once; after the first pass marks the friend, the rest
		// are skipped. Every id it can hold is in the list added above, so GetFriend finds each
		// one.
		for (int i = 0; i < met.Count; i++)
		{
			FriendState friend = GetFriend(met[i]);
			if (!friend.met)
			{
				friend.met = true;
				//shown as new only to a player who already keeps a journal
				friend.isNew = p_journal.initialized;
			}
		}
	}

	public FriendState GetFriend(string p_id)
	{
		return friends.Find(x => x.id == p_id);
	}
}

[Serializable]
public class FriendState
{
	public string id;
	public bool met;
	public bool isNew;
}
