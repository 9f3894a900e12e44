/*
 * Holds the saved state of four NPCs, each created fresh by the constructor. initialize ends
 * Hector's or Paige's running quest, clearing its enemy or charm key, when GDEDataManager.Get
 * fails for the key that quest names.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;

[Serializable]
public class NPCData
{
	public HectorNPCState hectorState;
	public PaigeNPCState paigeState;
	public BunberNPCState bunberState;
	public TalvanixNPCState talvanixState;

	public NPCData()
	{
		hectorState = new HectorNPCState();
		paigeState = new PaigeNPCState();
		bunberState = new BunberNPCState();
		talvanixState = new TalvanixNPCState();
	}

	public void initialize()
	{
		Dictionary<string, object> data;
		if (hectorState.questStarted && !GDEDataManager.Get(hectorState.questEnemy, out data))
		{
			hectorState.questStarted = false;
			hectorState.questEnemy = string.Empty;
		}
		if (paigeState.questStarted && !GDEDataManager.Get(paigeState.questCharm, out data))
		{
			paigeState.questStarted = false;
			paigeState.questCharm = string.Empty;
		}
	}
}
