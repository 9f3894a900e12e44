/*
 * Freezes the player facing the current NPC, runs the NPC's dialogue coroutine to its end, then
 * hands control back and returns to GAME_UPDATE.
 */
using System.Collections;

public class TalkToNPCState : CnCState
{
    private NPCEntity m_npc;
    private Player m_player;

    public TalkToNPCState() : base() { }

    #region State Lifecycle
    public override void enter()
    {
        m_npc = m_gameController.currentNPC;
        m_player = m_gameController.player;

        m_player.stopImmediate();
        m_player.playingAnimationFromOutside = true;
        m_player.animator.Play("idle");
        // A negative dialogue direction faces left; zero or positive faces right.
        m_player.facingDireciton = m_npc.dialogueFaceDir < 0 ? -1 : 1;

        m_controller.StartCoroutine(talk());
    }
    #endregion

    private IEnumerator talk()
    {
        yield return m_npc.StartCoroutine(m_npc.updateDialogue());

        m_player.playingAnimationFromOutside = false;
        m_stateController.changeState(StateDefinition.GAME_UPDATE);
    }
}
