/*
 * Subscribes to its player's death event on initialize and unsubscribes on destroy; subclasses
 * react by overriding OnPlayerDeath.
 */
using UnityEngine;

public class SmartEnemyEntity : EnemyEntity
{
	Player m_listenedPlayer;

	public override void initialize()
	{
		base.initialize();
		// Drops any earlier subscription, so repeated initialize calls leave only one.
		stopListening();
		if (m_player)
		{
			m_listenedPlayer = m_player;
			m_listenedPlayer.playerDeath += OnPlayerDeath;
		}
	}

	public override void destroy()
	{
		stopListening();
		base.destroy();
	}

	void stopListening()
	{
		if (m_listenedPlayer)
		{
			m_listenedPlayer.playerDeath -= OnPlayerDeath;
		}
		m_listenedPlayer = null;
	}

	protected virtual void OnPlayerDeath()
	{
	}
}
