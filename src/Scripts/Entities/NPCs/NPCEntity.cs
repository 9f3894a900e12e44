/*
 * Base for talkable entities. setupDialogue resets the per-visit fields, and subclasses then fill
 * in the dialogue key and rewards. The first player contact hands control to the TALK_TO_NPC state
 * with this as the current NPC. updateDialogue runs as a coroutine that shows the dialogue, grants
 * rewards in a fixed order and finally sets m_dialogueFinished.
 */
using System.Collections;
using UnityEngine;
using GameDataEditor;

public class NPCEntity : Entity
{
	[SerializeField]
	protected SpriteAnimation m_talkBubble;

	protected string m_dialogueKey;
	protected int m_soulReward;
	protected int m_ectoplasmReward;
	protected string m_flashlightReward;
	protected string m_charmReward;
	protected bool m_dialogueFinished;
	protected bool m_dialogueEnabled = true;
	/// <summary>
	/// Set on first contact, so each setup allows a single talk.
	/// </summary>
	protected bool m_talked;

	public override EntityType EntityType { get { return EntityType.NPC; } }

	public virtual float dialogueFaceDir
	{
		get { return scaleX; }
	}

	protected JournalController journal
	{
		get { return Singleton<ApplicationController>.Instance.GetController<JournalController>(); }
	}

	public virtual void setupDialogue()
	{
		m_dialogueKey = string.Empty;
		m_soulReward = 0;
		m_ectoplasmReward = 0;
		m_flashlightReward = string.Empty;
		m_charmReward = string.Empty;
		m_dialogueFinished = false;
		m_dialogueEnabled = true;
		m_talked = false;
	}

	public void setDialogueEnabled(bool p_enabled)
	{
		m_dialogueEnabled = p_enabled;
		if (m_talkBubble)
		{
			// The bubble shows only while talking is enabled and has not yet happened.
			m_talkBubble.gameObject.SetActive(p_enabled && !m_talked);
		}
	}

	public override void triggerEnter(Collider2D p_other)
	{
		// Inactive, disabled or already-talked NPCs ignore triggers; only a collider with a Player
		// among its parents starts the talk.
		if (!active || !m_dialogueEnabled || m_talked)
		{
			return;
		}
		Player player = p_other.transform.GetComponentInParent<Player>();
		if (player != null)
		{
			m_talked = true;
			OnPlayerEntered();
		}
	}

	protected virtual void OnPlayerEntered()
	{
		if (m_talkBubble)
		{
			m_talkBubble.gameObject.SetActive(false);
		}
		m_gameController.currentNPC = this;
		m_stateController.changeState(StateDefinition.TALK_TO_NPC);
	}

	/// <summary>
	/// With an empty key the dialogue is skipped and only rewards are given; each step is awaited
	/// before the next.
	/// </summary>
	public virtual IEnumerator updateDialogue()
	{
		if (!string.IsNullOrEmpty(m_dialogueKey))
		{
			DialogueMenu.instance.openDialogue(new GDEDialogueData(m_dialogueKey), this);
			if (m_animator)
			{
				m_animator.Play("talk");
			}
			while (!DialogueMenu.instance.finished)
			{
				yield return null;
			}
		}

		// Rewards come in this order: souls and ectoplasm together, then the flashlight, then the
		// charm.
		if (m_soulReward > 0 || m_ectoplasmReward > 0)
		{
			yield return StartCoroutine(givePlayerSoulAndEctoReward(m_soulReward, m_ectoplasmReward));
		}
		if (!string.IsNullOrEmpty(m_flashlightReward))
		{
			yield return StartCoroutine(givePlayerFlashlightReward(m_flashlightReward));
		}
		if (!string.IsNullOrEmpty(m_charmReward))
		{
			yield return StartCoroutine(givePlayerCharmReward(m_charmReward));
		}

		if (m_animator)
		{
			m_animator.Play("idle");
		}
		m_dialogueFinished = true;
	}

	protected IEnumerator givePlayerSoulAndEctoReward(int p_souls, int p_ectoplasm)
	{
		EconomyController economy = Singleton<ApplicationController>.Instance.GetController<EconomyController>();
		AudioController.Play("GetItem");
		if (p_souls > 0)
		{
			economy.giveSoulCurrency(p_souls, name);
		}
		if (p_ectoplasm > 0)
		{
			economy.giveEcoplasmCurrency(p_ectoplasm, name);
		}
		// Progress is saved right after paying, before the half-second pause.
		m_dataController.Save();
		yield return new WaitForSeconds(0.5f);
	}

	protected IEnumerator givePlayerFlashlightReward(string p_flashlight)
	{
		FlashlightState state = m_dataController.playerData.GetFlashlightState(p_flashlight);
		// An unknown id unlocks nothing, though the sound and pause still happen.
		if (state != null)
		{
			state.purchased = true;
			state.locked = false;
			state.isNew = true;
			m_dataController.Save();
		}
		AudioController.Play("GetItem");
		yield return new WaitForSeconds(0.5f);
	}

	protected IEnumerator givePlayerCharmReward(string p_charm)
	{
		CharmState state = m_dataController.playerData.charmData.GetCharmState(p_charm);
		if (state != null)
		{
			state.purchased = true;
			state.hidden = false;
			state.isNew = true;
			m_dataController.Save();
		}
		AudioController.Play("GetItem");
		DialogueMenu.instance.OpenCharmGetDialogue(p_charm);
		// Waits for the charm dialogue to close before the caller moves on.
		while (!DialogueMenu.instance.finished)
		{
			yield return null;
		}
	}
}
