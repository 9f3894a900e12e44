/*
 * Opens the intro cutscene view and checks its finished flag every tick. When the flag is set, it
 * closes the view and moves to GAME_START.
 */
using Solvavan9.Scripting.States;

public class IntroCutsceneState : CnCState
{
    private IntroCutscene m_cutscene;

    public override void enter()
    {
        m_cutscene = m_viewController.open<IntroCutscene>(ViewDefinition.INTRO_CUTSCENE);
    }

    public override void update(float p_delta)
    {
        if (m_cutscene.finished)
        {
            m_viewController.close(ViewDefinition.INTRO_CUTSCENE);
            m_stateController.changeState(StateDefinition.GAME_START);
        }
    }
}
