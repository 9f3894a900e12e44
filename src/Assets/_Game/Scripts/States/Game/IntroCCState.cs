/*
 * Opens the IntroCC cutscene view and polls its finished flag each tick. Once the flag is set, it
 * closes the view and moves to GAME_START.
 */
using Solvavan9.Scripting.States;

public class IntroCCState : CnCState
{
    private IntroCCCutscene m_cutscene;

    public override void enter()
    {
        m_cutscene = m_viewController.open<IntroCCCutscene>(ViewDefinition.INTRO_CC_CUTSCENE);
    }

    public override void update(float p_delta)
    {
        if (m_cutscene.finished)
        {
            m_viewController.close(ViewDefinition.INTRO_CC_CUTSCENE);
            m_stateController.changeState(StateDefinition.GAME_START);
        }
    }
}
