/*
 * Plays the Phantom King's entrance as a coroutine on the king. The king is placed at the centre
 * of floor 1 with damage, hitbox and hits all off, and its eyes and candy king pivot hidden. After
 * one second it appears and the entrance animation plays through; then the boss health bar fills,
 * boss music starts and a PhantomKingRoom is lightened. One second later finishedIntro is set and
 * the king moves to FADE_IN_AND_OUT.
 */
using System.Collections;
using UnityEngine;

public class PhantomKingIntroState : PhantomKingBossState
{
    public PhantomKingIntroState(BossEntity p_boss) : base(p_boss) { }

    public override void enter()
    {
        m_king.damager.active = false;
        m_king.hitBox.active = false;
        m_king.setInvincible(true);

        m_king.m_eyes.gameObject.SetActive(false);
        m_king.m_candyKingPivot.gameObject.SetActive(false);

        m_king.StartCoroutine(intro());
    }

    private IEnumerator intro()
    {
        Room room = m_gameController.currentRoom;
        m_king.position = new Vector2(0f, room.getFloorYPos(1));

        if (room is PhantomKingRoom)
        {
            ((PhantomKingRoom)room).darkenRoom(true, true);
        }

        yield return new WaitForSeconds(1f);

        AudioController.Play("PhantomKing-Spawn");
        m_king.animator.gameObject.SetActive(true);
        m_king.animator.Play("entrance", OnEntrancePlaying);
        // Read right after Play, so the wait matches the length of the entrance animation.
        yield return new WaitForSeconds(m_king.animator.GetCurrentAnimationLength());
        m_king.animator.Play("idle");

        m_king.gameHud.m_bossHealthView.gameObject.SetActive(true);
        m_king.gameHud.m_bossHealthView.animateFill();
        room.PlayBossMusic();

        if (room is PhantomKingRoom)
        {
            ((PhantomKingRoom)room).lightenRoom();
        }

        yield return new WaitForSeconds(1f);

        m_king.finishedIntro = true;
        m_king.changeState(PhantomKing.State.FADE_IN_AND_OUT);
    }

    private void OnEntrancePlaying(int p_frame)
    {
        if (p_frame == 62)
        {
            AudioController.Play("PhantomKing-Laugh");
        }
    }
}
