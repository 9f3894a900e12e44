using System;
using System.Collections.Generic;

[Serializable]
public class NPCState
{
	public bool met;
	public bool isNew;
	public int interactions;
}

[Serializable]
public class HectorNPCState : NPCState
{
	//Hector's task: defeat (questCountEnding - questCountStarting) of questEnemy
	public bool questStarted;
	public string questEnemy = string.Empty;
	public int questCountStarting;
	public int questCountEnding;
	public int questsCompleted;
	//ticks of the last time the player cancelled the task
	public long lastCancelTime;
}

[Serializable]
public class PaigeNPCState : NPCState
{
	//Paige's task: show her the charm questCharm
	public bool questStarted;
	public string questCharm = string.Empty;
	public int questsCompleted;
	public long lastCancelTime;
}

[Serializable]
public class BunberNPCState : NPCState
{
	//which half (0 or 1) of each boss's lore Bunber tells next
	public int ghostKingLoreIndex;
	public int fireSpiritLoreIndex;
	public int necroWitchLoreIndex;
	public int phantomWormLoreIndex;
	public int jackLoreIndex;
	public List<string> oldInteractions = new List<string>();
}

[Serializable]
public class TalvanixNPCState : NPCState
{
	public int loreIndex;
}
