/*
 * Runs a familiar through a five-state machine. initialize registers one state object for each
 * State value and caches the lillipad charm state. spawn enters SPAWN. despawn only raises
 * shouldDespawn, unless the familiar is CHARGING, in which case it switches straight to DESPAWN.
 * eatSoul passes soul values to the charging state and ignores them in every other state. The
 * familiar also declares that five MolliMagmaWall prefabs must be available.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Hopscotch : Familiar
{
    public enum State
    {
        SPAWN,
        CHARGING,
        MOVE_TO_JUMP_LOCATION,
        JUMP_ATTACK,
        DESPAWN,
    }

    [HideInInspector]
    public CharmState lillipadCharm;
    [HideInInspector]
    public bool shouldDespawn;

    public override void initialize()
    {
        base.initialize();

        shouldDespawn = false;
        damager.active = false;
        lillipadCharm = m_dataController.playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_lillipadCharm);

        m_states.Add(State.SPAWN, new HopscotchSpawnState(this));
        m_states.Add(State.CHARGING, new HopscotchChargingState(this));
        m_states.Add(State.MOVE_TO_JUMP_LOCATION, new HopscotchMoveToJumpLocationState(this));
        m_states.Add(State.JUMP_ATTACK, new HopscotchJumpAttackState(this));
        m_states.Add(State.DESPAWN, new HopscotchDespawnState(this));
    }

    public override List<EntityPrefabDependency> GetPrefabDependencies()
    {
        return new List<EntityPrefabDependency>()
        {
            new EntityPrefabDependency("MolliMagmaWall",//name
                                        5),//count
        };
    }

    public void eatSoul(int soulValue)
    {
        if (currentState.Equals(State.CHARGING))
        {
            HopscotchChargingState state = (m_states[currentState] as HopscotchChargingState);
            state.eatSoul(soulValue);
        }
    }

    public override void spawn()
    {
        changeState(State.SPAWN);
    }

    public override void despawn()
    {
        // The flag is set before the state check, so despawn stays recorded even when the familiar
        // is not CHARGING and no state change happens here.
        shouldDespawn = true;

        if (currentState.Equals(State.CHARGING))
        {
            changeState(State.DESPAWN);
        }
    }
}
