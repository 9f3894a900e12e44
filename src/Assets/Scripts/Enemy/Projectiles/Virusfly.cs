/*
 * Firefly that, after each damage it deals, may spawn a poison gloop at the hit entity's sprite
 * position, with chance and dissipate time set by upgrade level.
 */
using UnityEngine;

public class Virusfly : Firefly
{
    public TileEffect m_molliPoison;
    private float m_dissipateTime;
    private float m_poisonSpawnChance;

    public override void setUpgradeLevel(int p_upgradeLevel)
    {
        base.setUpgradeLevel(p_upgradeLevel);

        // Level 1 gives chance 15 and dissipate time 3, level 2 gives 20 and 3, and level 3 gives
        // 20 and 6. Any other level, including 0, gives 25 and 6.
        if (m_upgradeLevel == 1)
        {
            m_poisonSpawnChance = 15f;
            m_dissipateTime = 3;
        }
        else if (m_upgradeLevel == 2)
        {
            m_poisonSpawnChance = 20;
            m_dissipateTime = 3;
        }
        else if (m_upgradeLevel == 3)
        {
            m_poisonSpawnChance = 20;
            m_dissipateTime = 6;
        }
        else
        {
            m_poisonSpawnChance = 25;
            m_dissipateTime = 6;
        }
    }

    public override void OnDidDamage(HitBox p_hitBox)
    {
        base.OnDidDamage(p_hitBox);

        // The integer Random.Range returns 0 to 99, and <= lets 16 values (0 to 15) pass for a
        // chance of 15.
        int num = Random.Range(0, 100);
        if(num <= m_poisonSpawnChance)
        {
            PoisonGloop gloop = m_gameController.currentRoom.Spawn<PoisonGloop>(EntityType.UNDEFINED, m_molliPoison.name, true, true);
            gloop.position = p_hitBox.entity.spriteRenderer.transform.position;
            gloop.place(Vector2.down);
            gloop.m_dissipateTime = this.m_dissipateTime;
        }
    }
}
