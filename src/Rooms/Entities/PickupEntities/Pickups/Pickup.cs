/*
 * Base class for contact pickups. When a player hits the trigger while allowedToPickup is true,
 * the contact is passed to the OnPlayerContact hook that subclasses override.
 */
using UnityEngine;

public class Pickup : Entity
{
    public bool allowedToPickup = true;

    public override void triggerEnter(Collider2D p_other)
    {
        if (allowedToPickup)
        {
            Player player = p_other.transform.GetComponentInParent<Player>();
            if (player != null)
            {
                OnPlayerContact(player);
            }
        }
    }

    public virtual void OnPlayerContact(Player p_player)
    {
    }
}
