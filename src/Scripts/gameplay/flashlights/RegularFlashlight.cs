/*
 * Base flashlight that attaches itself to the player's animator, draws its body, beam and beam
 * overlay as a group, and flashes the overlay whenever it deals damage. applyFlashlight also
 * branches on the flashlight's data key: one key adds to the heart drop multiplier, one sets up a
 * crown with a ghost cap, and one turns on a bonbon system. In that system, damage events are
 * counted until a threshold spawns a bonbon at the player, up to a level-based cap. One bonbon is
 * popped and exploded when the player is hurt, and all of them are exploded one by one when the
 * room is left. When a crown is assigned, room, sorting, damage and death events are passed on to
 * it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using GameDataEditor;
using System.Collections.Generic;

public class RegularFlashlight : FlashlightEntity
{
    public SpriteRenderer m_flashlight;
    public SpriteRenderer m_lightBeam;
    public SpriteRenderer m_lightBeamOverlay;
    public Crown crown;

	/// <summary>
	/// Bonbon settings, set only when the WormLight key is applied: the hit count that spawns one,
	/// and the cap on how many can queue.
	/// </summary>
	private int enemiesToDestroyBeforeSpawnBonBon;
	/// <summary>
	/// enemiesDestroyed counts OnDidDamage calls since the last bonbon spawned.
	/// </summary>
	private int enemiesDestroyed;
	private int maxNumberOfBonBons;
	/// <summary>
	/// Oldest bonbon first; this stays null unless the WormLight key was applied.
	/// </summary>
	private Queue<MolliTailPiece> bonbons;
	/// <summary>
	/// True while explodeBonBons is stepping through the queue.
	/// </summary>
	[HideInInspector]
	public bool bonbonsExploding;
    
    /// <summary>
    /// Kept so that a new hit can finish the previous punch tween before starting another.
    /// </summary>
    Tweener m_lightPunchTween;

    public override void applyFlashlight(GDEFlashlightData p_flashlightData, int p_upgradeLevel)
    {
        base.applyFlashlight(p_flashlightData, p_upgradeLevel);
		bonbonsExploding = false;
        
        // Parenting to the player's animator with a reset local transform makes the flashlight
        // follow the player's sprite.
        transform.SetParent(m_player.animator.transform);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        scaleX = 1;

        // The overlay stays invisible except during the damage flash.
        m_lightBeamOverlay.color = Color.clear;
		enemiesDestroyed = 0;
		if (m_flashlightData.Key.Equals(GDEItemKeys.Flashlight_MollisFlashlight))
		{
			// Only levels 3 and 4 add to the multiplier, and the increase is added again each time
			// this runs with this key.
			if (m_upgradeLevel == 3)
			{
				m_gameController.gameState.heartDropMultiplier += 0.05f;
			}
			else if (m_upgradeLevel == 4)
			{
				m_gameController.gameState.heartDropMultiplier += 0.1f;
			}
		}
		else if (m_flashlightData.Key.Equals(GDEItemKeys.Flashlight_KingsBeacon))
		{
            crown.initialize();
			
			// Ghost cap by level is 3, 3, 4 and 6; any other level leaves the crown's cap as it
			// was. These branches read m_flashlightState.level rather than m_upgradeLevel.
			if (m_flashlightState.level == 1)
			{
				crown.maxGhostCount = 3;
			}
			else if (m_flashlightState.level == 2){
				crown.maxGhostCount = 3;
			}
			else if (m_flashlightState.level == 3){
				crown.maxGhostCount = 4;
			}
			else if (m_flashlightState.level == 4)
			{
				crown.maxGhostCount = 6;
			}
		}
		else if(m_flashlightData.Key.Equals(GDEItemKeys.Flashlight_WormLight))
		{
			bonbons = new Queue<MolliTailPiece>();
			// Example: level 4 spawns a bonbon every 6 damage events with up to 4 queued, while
			// level 1 needs 10 for up to 3.
			if (m_flashlightState.level == 1)
			{
				enemiesToDestroyBeforeSpawnBonBon = 10;
				maxNumberOfBonBons = 3;
			}
			else if (m_flashlightState.level == 2)
			{
				enemiesToDestroyBeforeSpawnBonBon = 8;
				maxNumberOfBonBons = 3;
			}
			else if (m_flashlightState.level == 3)
			{
				enemiesToDestroyBeforeSpawnBonBon = 8;
				maxNumberOfBonBons = 4;
			}
			else if (m_flashlightState.level == 4)
			{
				enemiesToDestroyBeforeSpawnBonBon = 6;
				maxNumberOfBonBons = 4;
			}

		}
	}

	/// <summary>
	/// Four bonbon prefabs are listed whatever the key, which matches the largest cap, plus
	/// whatever the crown needs.
	/// </summary>
	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		List<EntityPrefabDependency> dependencies = new List<EntityPrefabDependency>()
		{
			new EntityPrefabDependency("WormCandyBonBon", 4),
		};
		if (crown)
		{
			dependencies.AddRange(crown.GetPrefabDependencies());
		}
		return dependencies;
	}

    public override void applyFlashlightForPreview(GDEFlashlightData p_flashlightData, int p_upgradeLevel, SpriteAnimation p_playerAnimator)
    {
        base.applyFlashlightForPreview(p_flashlightData, p_upgradeLevel, p_playerAnimator);

		if (crown)
		{
            crown.initialize();
			crown.OnEnterRoom();
		}
    }

	public override void OnEnterRoom()
	{
		base.OnEnterRoom();
		if (crown)
        {
            crown.OnEnterRoom();
        }
	}

	/// <summary>
	/// Only the WormLight key creates the queue, so other flashlights skip the coroutine.
	/// </summary>
	public override void OnExitRoom()
	{
        base.OnExitRoom();
		if(bonbons != null)
		{
			StartCoroutine(explodeBonBons());
		}
	}

	public override void OnBossDefeated()
	{
		if(crown)
		{
            crown.OnBossDefeated();
		}
	}

	public override void applyModifications()
	{
		if(crown)
		{
            crown.applyModifications();
		}
	}

    IEnumerator explodeBonBons()
	{
		bonbonsExploding = true;
		// One bonbon goes off every 0.2 seconds, and the queue is replaced with an empty one at
		// the end.
		while (bonbons.Count > 0)
		{
			MolliTailPiece bonbon = bonbons.Dequeue();
			bonbon.Explode(true);
			yield return new WaitForSeconds(0.2f);
		}
        bonbonsExploding = false;
        bonbons = new Queue<MolliTailPiece>();
	}

    // methods   
    public override void setActive(bool p_active)
    {
        m_flashlight.enabled = p_active;
        m_lightBeam.enabled = p_active;
        m_lightBeamOverlay.enabled = p_active;
        m_shadowRenderer.enabled = p_active;
    }

    public override void setSortingOrder(int p_order)
    {
        base.setSortingOrder(p_order);

        // The body sits one below the beam and the overlay one above it. Example: order 10 gives
        // 9, 10 and 11.
        m_flashlight.sortingOrder = p_order - 1;
        m_lightBeam.sortingOrder = p_order;
        m_lightBeamOverlay.sortingOrder = p_order + 1;

		if (crown)
		{
			crown.SetSortingOrder(p_order);
		}
    }

    public override void setSortingLayer(string p_name)
    {
        base.setSortingLayer(p_name);

        m_flashlight.sortingLayerName = p_name;
        m_lightBeam.sortingLayerName = p_name;
        m_lightBeamOverlay.sortingLayerName = p_name;

		if (crown)
		{
			crown.SetSortingLayer(p_name);
		}
    }

    public override void setDamager(bool p_active) {
        m_damager.active = p_active;
    }

	public override void OnDidDamage(HitBox p_hitBox)
	{
		// flash
		m_lightBeamOverlay.color = Color.white;
		if(m_lightPunchTween != null && m_lightPunchTween.IsActive())
		{
            // Kill(true) completes the running punch, so its completion callback runs before the
            // new tween starts.
            m_lightPunchTween.Kill(true);
		}
		m_lightPunchTween = m_lightBeamOverlay.transform.DOPunchScale(Vector2.one * 0.5f, 0.2f, 1, 1f).OnComplete(
			() =>
			{
				m_lightBeamOverlay.color = Color.clear;
			});
		if (m_flashlightData.Key.Equals(GDEItemKeys.Flashlight_WormLight))
		{
			// The counter only advances while the queue is under its cap, so hits taken at the cap
			// don't count toward the next bonbon.
			if(bonbons.Count < maxNumberOfBonBons)
			{
				enemiesDestroyed++;
				if(enemiesDestroyed >= enemiesToDestroyBeforeSpawnBonBon)
				{
					enemiesDestroyed = 0;
					SpawnBonBon();
				}
			}
		}
	}

	public override void OnPlayerDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		if (crown)
		{
			crown.OnPlayerDamaged(p_damageInfo, p_entity);
		}

		// Each time the player is hurt the oldest bonbon is removed, and it explodes only if the
		// Unity object still exists.
		if (m_flashlightData.Key.Equals(GDEItemKeys.Flashlight_WormLight) && bonbons != null && bonbons.Count > 0)
		{
			MolliTailPiece bonbon = bonbons.Dequeue();
			if(bonbon)
			{
				bonbon.Explode(false);
			}
		}
	}

	public void SpawnBonBon()
	{
        AudioController.Play("TransformGhost");
        // Spawned at the player's position and added to the back of the queue.
        MolliTailPiece bonbon = m_gameController.currentRoom.Spawn<MolliTailPiece>(EntityType.UNDEFINED, "WormCandyBonBon", false, true);
        bonbon.position = m_player.position;
		bonbons.Enqueue(bonbon);
	}

	public override void OnPlayerDeath()
	{
		if (crown)
		{
			crown.OnPlayerDeath();
		}
	}

}
