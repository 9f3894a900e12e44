/*
 * Runs a state-driven ghost that starts in TELEPORT_IN. Any damage switches it to TELEPORT_OUT.
 * Death sets giveGift and switches to DESPAWN instead of calling the base death handling. Player
 * death clears giveGift and also despawns it. Pickups and facing the player on death are turned
 * off.
 */
using System;
using UnityEngine;

public class GhostGift : SmartEnemyEntity {
  public enum State {
    SPAWN,
    TELEPORT_IN,
    MOVE,
    TELEPORT_OUT,
    DESPAWN
  }

  [HideInInspector]
  public int lastDir;
  [HideInInspector]
  public bool giveGift;

  public override void initialize() {
    base.initialize();

    m_spawnsPickups = false;
    m_facePlayerOnDeath = false;

    m_states.Add(State.SPAWN, new GhostGiftSpawnState(this));
    m_states.Add(State.TELEPORT_IN, new GhostGiftTeleportInState(this));
    m_states.Add(State.MOVE, new GhostGiftMoveState(this));
    m_states.Add(State.TELEPORT_OUT, new GhostGiftTeleportOutState(this));
    m_states.Add(State.DESPAWN, new GhostGiftDespawnState(this));

    changeState(State.TELEPORT_IN);
  }

  protected override void Update() {
    base.Update();
    // The per-frame base.update with Time.deltaTime runs only while the current state is SPAWN.
    if (currentState != null && currentState.Equals(State.SPAWN)) {
      base.update(Time.deltaTime);
    }
  }

  public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity) {
    base.OnDamaged(p_damageInfo, p_entity);
    changeState(State.TELEPORT_OUT);
  }

  public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity) {
    giveGift = true;
    changeState(State.DESPAWN);
  }

  protected override void OnPlayerDeath() {
    base.OnPlayerDeath();
    giveGift = false;
    changeState(State.DESPAWN);
  }
}
