/*
 * Plays a lucky animation on the player and then throws ectoplasm pickups. PlayLuckyAnimations
 * shows the object and starts the clip; when it ends, the object hides, game time goes back to 1,
 * the player's sorting order is restored and four pickups jump out of the player's centre.
 * Initialize must run first to find the player.
 */
using UnityEngine;

public class LuckyBreak : MonoBehaviour
{
    public const int ECTOPLASM_COUNT = 4;

    public SpriteAnimation m_animation;

    Player m_player;

    public void Initialize()
    {
        m_player = GetComponentInParent<Player>();
        // Time-scale independent, so the clip keeps playing whatever GameTime.timeScale is, which
        // is reset to 1 only afterward.
        m_animation.mode = SpriteAnimationTimeMode.TIMESCALEINDEPENDENT;
    }

    public void PlayLuckyAnimations()
    {
        gameObject.SetActive(true);
        AudioController.Play("GetItem");
        m_animation.Play("lucky", OnLuckyFinished);
    }

    void OnLuckyFinished()
    {
        gameObject.SetActive(false);
        GameTime.timeScale = 1f;
        m_player.setSortingOrder(Player.ORIGINAL_SORTING_ORDER, false);
        spawnEctoplasm();
    }

    void spawnEctoplasm()
    {
        Room l_room = m_player.gameController.currentRoom;
        if (l_room == null)
        {
            // With no current room, no pickups are spawned.
            return;
        }
        for (int i = 0; i < ECTOPLASM_COUNT; i++)
        {
            PickupEntity l_pickup = l_room.Spawn<PickupEntity>(EntityType.PICKUP, "EctoplasmPhysicsBody", true, true);
            l_pickup.position = m_player.center;
            l_pickup.setPickupData(new GameDataEditor.GDEPickupData(GameDataEditor.GDEItemKeys.Pickup_ectoplasm));
            // Spreads the pickups evenly around the centre; for i 0 to 3 the factors are -0.375,
            // -0.125, 0.125 and 0.375, giving x velocities from -1.125 to 1.125 with an upward 4.
            float l_side = (i - (ECTOPLASM_COUNT - 1) * 0.5f) / ECTOPLASM_COUNT;
            l_pickup.jump(new Vector2(l_side * 3f, 4f), false);
        }
    }
}
