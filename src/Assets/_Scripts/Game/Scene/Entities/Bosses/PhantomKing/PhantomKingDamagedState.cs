/*
 * Reacts to the king taking a hit: it plays a damage sound, switches off the king's hit box and
 * damager, and makes the king invincible. When the "damaged" animation ends, it moves to the
 * eye-candy attack state.
 */
using UnityEngine;

public class PhantomKingDamagedState : PhantomKingBossState
{
    public PhantomKingDamagedState(BossEntity p_boss) : base(p_boss) { }

        public override void enter()
        {
            AudioController.Play("PhantomKing-Damage");

            m_king.hitBox.active = false;
            m_king.damager.active = false;
            m_king.setInvincible(true);

            m_king.animator.Play("damaged", OnDamaged);
        }

        public void OnDamaged()
        {
            m_king.changeState(PhantomKing.State.EYE_CANDY_ATTACK);
        }

}
