/*
 * Token-operated machine. Its bubble shows "new" when the player holds a phantom token, and
 * talking to it spends one token for a random boost applied by the game controller. It replaces
 * the base dialogue flow, so neither dialogue nor base rewards run.
 */
using UnityEngine;
using System.Collections;

public class MaltoseMachine : NPCEntity
{
    public const int TOKEN_COST = 1;

    public override void setupDialogue()
    {
        base.setupDialogue();
        TomUtils.SetActive(m_talkBubble, true);
        m_talkBubble.Play(m_gameController.gameState.totalPhantomTokensCollected >= TOKEN_COST ? "new" : "normal");
    }

    public override IEnumerator updateDialogue()
    {
        GameState gameState = m_gameController.gameState;
        // Without enough tokens nothing is spent or granted, but the dialogue still finishes.
        if (gameState.totalPhantomTokensCollected >= TOKEN_COST)
        {
            gameState.totalPhantomTokensCollected -= TOKEN_COST;
            AudioController.Play("PhantomMachine-CollectToken");
            m_animator.Play("use");
            yield return new WaitForSeconds(1f);
            m_gameController.UseMaltoseMachine(randomEffect());
            AudioController.Play("GetItem");
        }
        m_animator.Play("idle");
        m_dialogueFinished = true;
    }

    MaltoseData randomEffect()
    {
        MaltoseData data = new MaltoseData();
        // Integer Range excludes 8, so each of the eight outcomes has a 1 in 8 chance, with
        // default covering 7.
        switch (Random.Range(0, 8))
        {
            case 0: data.heartsModifier = 1; break;
            case 1: data.soulHeartModifier = 1; break;
            case 2: data.healAll = true; break;
            case 3: data.speedModifier = 0.1f; break;
            case 4: data.heartDropModifier = 0.1f; break;
            case 5: data.bubbleGumShield = true; data.bubbleGumShieldHealth = 1; break;
            case 6: data.fireflySpawn = true; break;
            default: data.invincibilityTimeModifier = 0.25f; break;
        }
        return data;
    }
}
