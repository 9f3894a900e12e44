/*
 * Soul drop that either the player collects or a Hopscotch eats. For the player, floor(value ×
 * soulValue) is added to both the run total and the saved player data, and the achievement
 * controller is notified; for a Hopscotch, the same amount goes to eatSoul instead. Neither path
 * checks the controller state.
 */
using UnityEngine;

public class SoulPickup : PickupEntity
{
    enum State
    {
        FLOATING,
        CHASING
    }

    private State m_state;

    public override void triggerEnter(Collider2D p_other)
    {
        if (!m_collidable)
        {
            return;
        }

        if(m_gameController == null)
        {
            return;
        }

        Player player = p_other.transform.GetComponentInParent<Player>();
        if (player != null)
        {
            // Rounds down: a value of 1 with a soulValue of 1.5 gives 1.
            int soulValue = Mathf.FloorToInt(m_pickupData.value * m_gameController.gameState.soulValue);
            m_gameController.gameState.totalSoulsCollected += soulValue;
            m_dataController.playerData.totalSoulsCollected += soulValue;

            // Only souls worth more than 1 spawn the pickup effect.
            if(m_pickupData.value > 1)
            {
                spawnPickupEffect();
            }

            m_achievementController.OnSoulPickedUp();

            AudioController.Play("Pickup-Soul");

            destroy();
        }
        else
        {
            // Checked only when the collider has no Player parent.
            Hopscotch hopscotch = p_other.transform.GetComponentInParent<Hopscotch>();
            if(hopscotch != null)
            {
                int soulValue = Mathf.FloorToInt(m_pickupData.value * m_gameController.gameState.soulValue);
                hopscotch.eatSoul(soulValue);

                spawnPickupEffect();
                AudioController.Play("Pickup-Soul");
                destroy();
            }
        }
    }

    protected override void createShadow()
    {
        //no shadow
    }

    public override void updateShadow(float p_deltaTime)
    {
        //no shadow
    }
}
