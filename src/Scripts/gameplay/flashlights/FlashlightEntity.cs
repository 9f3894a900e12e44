/*
 * Base for flashlight entities: initialize tags their damage with a fixed id, and applying a
 * flashlight stores its data, upgrade level and saved state. The game-event hooks are empty or
 * switch active on and off, for subclasses to extend. A preview apply also keeps the player's
 * animator and calls setDamager(false).
 */
using UnityEngine;
using GameDataEditor;

public class FlashlightEntity : Entity
{
	public const string DAMAGE_ID = "flashlight";

	protected GDEFlashlightData m_flashlightData;
	protected FlashlightState m_flashlightState;
	protected int m_upgradeLevel;
	protected SpriteAnimation m_playerPreviewAnimator;
	protected FlashlightTv m_flashlightTv;

	public virtual string idleAnimation { get { return "idle"; } }
	public virtual string runAnimation { get { return "run"; } }
	public virtual string risingAnimation { get { return "rising"; } }
	public virtual string fallAnimation { get { return "fall"; } }
	public virtual string landAnimation { get { return "land"; } }

	public virtual Vector2 PushDir { get { return Vector2.zero; } }

	public FlashlightState flashlightState { get { return m_flashlightState; } }

	public override void initialize()
	{
		base.initialize();
		// The damager is optional; without one, no id is set.
		if (m_damager)
		{
			m_damager.damageInfo.id = DAMAGE_ID;
		}
	}

	public virtual void applyFlashlight(GDEFlashlightData p_flashlightData)
	{
		FlashlightState state = m_dataController != null ? m_dataController.playerData.GetFlashlightState(p_flashlightData.Key) : null;
		// The level comes from saved state and is at least 1: no state or a saved level of 0 both
		// give 1, and a saved 3 gives 3.
		applyFlashlight(p_flashlightData, state != null ? Mathf.Max(1, state.level) : 1);
	}

	public virtual void applyFlashlight(GDEFlashlightData p_flashlightData, int p_upgradeLevel)
	{
		setFlashlightData(p_flashlightData, p_upgradeLevel);
	}

	public virtual void applyFlashlightForPreview(GDEFlashlightData p_flashlightData, int p_upgradeLevel, SpriteAnimation p_playerAnimator)
	{
		m_playerPreviewAnimator = p_playerAnimator;
		setFlashlightData(p_flashlightData, p_upgradeLevel);
		setDamager(false);
	}

	void setFlashlightData(GDEFlashlightData p_flashlightData, int p_upgradeLevel)
	{
		m_flashlightData = p_flashlightData;
		m_upgradeLevel = p_upgradeLevel;
		// A flashlight with no saved state gets a fresh one at the given level; that state is only
		// kept on this entity and is not added to the player data here.
		m_flashlightState = m_dataController != null ? m_dataController.playerData.GetFlashlightState(p_flashlightData.Key) : null;
		if (m_flashlightState == null)
		{
			m_flashlightState = new FlashlightState();
			m_flashlightState.id = p_flashlightData.Key;
			m_flashlightState.level = p_upgradeLevel;
		}
	}

	public void setFlashlightTv(FlashlightTv p_flashlightTv)
	{
		m_flashlightTv = p_flashlightTv;
	}

	public virtual void updateFlashlightTv(float p_deltaTime)
	{
	}

	public virtual void applyModifications()
	{
	}

	public virtual void OnGameStart()
	{
		active = true;
	}

	public virtual void OnEnterRoom()
	{
		active = true;
	}

	public virtual void OnExitRoom()
	{
	}

	public virtual void OnBossDefeated()
	{
	}

	public virtual void OnPlayerDeath()
	{
		active = false;
	}

	public virtual void OnPlayerRevive()
	{
		active = true;
	}

	public virtual void OnPushedTrigger()
	{
	}

	public virtual void OnSpawnedTiledVine()
	{
	}
}
