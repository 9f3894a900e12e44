using UnityEngine;
using DG.Tweening;

public class CharmPickup : PickupEntity
{
    public override bool canMoveInstantly { get { return false; } }

    protected override void createShadow()
    {
        //do not create shadow for charm
    }

    public override void setPickupData(GameDataEditor.GDECharmData p_charmData)
    {
        base.setPickupData(p_charmData);
        m_renderer.sprite = ResourceManager.GetIcon(p_charmData.icon);
    }

    public override void triggerEnter(Collider2D p_other)
    {
        //using the base StateDefinition allows the collider to work while the player is buying stuff from the shop
        if (m_stateController.currentState != StateDefinition.GAME_UPDATE)
        {
            return;
        }

        // A pending flashlight reward blocks this pickup, and FlashlightPickup checks charmReward
        // the same way, so only one of the two rewards is set at a time.
        if(!string.IsNullOrEmpty(m_gameController.flashlightReward))
        {
            return;
        }

        Player player = p_other.transform.GetComponentInParent<Player>();
        if (player == null || !player.character.Grounded || player.IsInputPending)
        {
            return;
        }

        if (player != null && m_gameController != null)
        {
            // The reward key is stored before the state change, so it is already set when
            // GAME_OBTAIN_ITEM begins.
            m_gameController.charmReward = charmData.Key;
            m_stateController.changeState(StateDefinition.GAME_OBTAIN_ITEM);
            spawnPickupEffect(); 
            destroy();
        }
    }
}
