/*
 * Adds exactly one phantom token to the run total on player contact, whatever the drop's value,
 * then plays a sound, spawns the effect and removes itself.
 */
using UnityEngine;
using DG.Tweening;

public class PhantomTokenPickup : PickupEntity
{
    public override void triggerEnter(Collider2D p_other)
    {
        if (!m_collidable)
        {
            return;
        }

        Player player = p_other.transform.GetComponentInParent<Player>();
        if (player != null && m_gameController != null)
        {
            GameState gameState = m_gameController.gameState;
            gameState.totalPhantomTokensCollected += 1;

            AudioController.Play("PhantomMachine-CollectToken");

            spawnPickupEffect();
            destroy();
        }
    }
}
