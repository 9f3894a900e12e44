/*
 * A treasure room whose pedestals take their treasures, in order, from the game state's queued
 * treasure list, advancing the shared currentTreasureIndex. Load pre-creates pools for every
 * pickup, the player's prefab dependencies and each NPC prefab this room can spawn. CreateNPC
 * spawns the Maltose Machine when it is enabled, then the next NPC from the game state's NPC list.
 * GenerateTreasures must run before CreateNPC, because it sets the flag that suppresses Bunber.
 * initialize must run before CreateNPC, because it creates the NPC lists.
 */
using System.Collections;
using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;

public class TreasureRoom : Room
{
    [Header("Treasure Room Properties")]
    public List<TreasurePedastal> m_treasurePedastals;

    [HideInInspector]
    public List<string> npcs;
    [HideInInspector]
    public List<NPCEntity> npcEntities;
    public bool roomContainsBunberTreasure = false;

    public override void initialize()
    {
        base.initialize();
        npcs = new List<string>();
        npcEntities = new List<NPCEntity>();
    }

    public virtual void GenerateTreasures()
    {
        for (int i = 0; i < m_treasurePedastals.Count; i++)
        {
            m_treasurePedastals[i].initialize();

            // Each pedestal uses up one queued treasure, so the queue must hold at least as many
            // entries past the current index as there are pedestals.
            GDETreasureData treasure = new GDETreasureData(m_gameController.gameState.queuedTreasures[m_gameController.gameState.currentTreasureIndex]);
            m_gameController.gameState.currentTreasureIndex++;

            m_treasurePedastals[i].setTreasure(treasure);
            if (m_gameController.gameState.HasEffectBeenApplied(treasure.Key))
                m_treasurePedastals[i].greyOut();
            if (treasure.Key.Equals(GDEItemKeys.Treasure_ServantsCurse))
                roomContainsBunberTreasure = true;
        }
    }

    public override IEnumerator Load()
    {
        // Pool sizes are 30 for the small soul pickup and 10 for every other pickup.
        int amount = 10;
        List<GDEPickupData> items_list = GDEDataManager.GetAllItems<GDEPickupData>();
        for (int i = 0; i < items_list.Count; i++)
        {
            if (items_list[i].Key.Equals(GDEItemKeys.Pickup_smallSoul))
            {
                amount = 30;
            }
            else
                amount = 10;

            PoolController.CreatePoolGroup(items_list[i].prefab, amount);
        }

        // Load our player's prefab dependencies
        List<EntityPrefabDependency> dependencies = m_gameController.player.GetPrefabDependencies();
        for (int i = 0; i < dependencies.Count; i++)
            PoolController.CreatePoolGroup(dependencies[i].name, dependencies[i].count);

        // One instance of each NPC prefab is pooled, matching the at most one of each that
        // CreateNPC spawns.
        PoolController.CreatePoolGroup("MaltoseMachine", 1);
        PoolController.CreatePoolGroup("Bunber", 1);
        PoolController.CreatePoolGroup("Talvanix", 1);
        PoolController.CreatePoolGroup("Paige", 1);
        PoolController.CreatePoolGroup("Hector", 1);
        yield break;
    }

    public void applyModifications()
    {
        // Pedestals are checked again against the game state, so treasures whose effect has since
        // been applied get greyed out.
        for (int i = 0; i < m_treasurePedastals.Count; i++)
        {
            if (m_gameController.gameState.HasEffectBeenApplied(m_treasurePedastals[i].treasure.treasure.Key))
                m_treasurePedastals[i].greyOut();
        }
    }

    public void CreateNPC()
    {
        if (m_gameController.gameState.maltoseMachineEnabled)
        {
            MaltoseMachine maltoseMachine = Spawn<MaltoseMachine>(EntityType.NPC, "MaltoseMachine", true, true);
            maltoseMachine.position = new Vector2(-1.28125f, getFloorYPos(3));
            maltoseMachine.scaleX = 1;
            maltoseMachine.setupDialogue();
            npcs.Add("MaltoseMachine");
            npcEntities.Add(maltoseMachine);
        }

        // The NPC index advances on every call, even when no NPC is spawned. For example, "BUNBER"
        // in a room that holds its treasure spawns nothing but still moves on to the next entry.
        string npc = m_gameController.gameState.npcs[m_gameController.gameState.currentNpcIndex];
        m_gameController.gameState.currentNpcIndex++;
        if (npc.Equals("BUNBER") && !roomContainsBunberTreasure && !m_gameController.gameState.bunberSpawn)
        {
            Bunber bunber = Spawn<Bunber>(EntityType.NPC, "Bunber", true, true);
            bunber.position = new Vector2(1.5f, getFloorYPos(2));
            // Bunber stands at x 1.5 and gets scaleX 1. The other NPCs stand at x -1.5 and use the
            // opposite sign rule, so they also end up with scaleX 1.
            bunber.scaleX = bunber.position.x < 0 ? -1 : 1;
            bunber.setupDialogue();
            npcs.Add("Bunber");
            npcEntities.Add(bunber);
        }
        else if (npc.Equals("TALVANIX"))
        {
            Talvanix talvanix = Spawn<Talvanix>(EntityType.NPC, "Talvanix", true, true);
            talvanix.position = new Vector2(-1.5f, getFloorYPos(2));
            talvanix.scaleX = talvanix.position.x < 0 ? 1 : -1;
            talvanix.setupDialogue();
            // The name recorded for this entity is "Olli", so anything looking it up in npcs must
            // use that string.
            npcs.Add("Olli");
            npcEntities.Add(talvanix);
        }
        else if (npc.Equals("PAIGE"))
        {
            Paige paige = Spawn<Paige>(EntityType.NPC, "Paige", true, true);
            paige.position = new Vector2(-1.5f, getFloorYPos(2));
            paige.scaleX = paige.position.x < 0 ? 1 : -1;
            paige.setupDialogue();
            npcs.Add("Paige");
            npcEntities.Add(paige);
        }
        else if (npc.Equals("HECTOR"))
        {
            Hector sombra = Spawn<Hector>(EntityType.NPC, "Hector", true, true);
            sombra.position = new Vector2(-1.5f, getFloorYPos(2));
            sombra.scaleX = sombra.position.x < 0 ? 1 : -1;
            sombra.setupDialogue();
            npcs.Add("Hector");
            npcEntities.Add(sombra);
        }
    }

    private Vector2 getRandomNPCPosition()
    {
        // Returns floor 0 or floor 2, at x 1.5 or x -1.5, each with equal odds.
        int floorIndex = Random.Range(0, 2) == 0 ? 0 : 2;
        int dir = Random.Range(0, 2) == 0 ? 1 : -1;
        return new Vector2(1.5f * dir, getFloorYPos(floorIndex));
    }

    public override void OnExitRoom()
    {
        base.OnExitRoom();
    }
}
