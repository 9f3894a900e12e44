/*
 * While the state controller reports the treasure-think state, this special movement takes control
 * and plays the alternate idle animation. Init must run before WantsSpecialMove, because Init
 * fetches the state controller.
 */
namespace PlatformerPro
{
    using UnityEngine;

    public class ThinkingMovement : SpecialMovement
    {
        StateController m_stateController;

        public override Movement Init(Character character)
        {
            ApplicationController c = Singleton<ApplicationController>.Instance;
            m_stateController = c.GetController<StateController>();
            return base.Init(character);
        }

        public override bool WantsSpecialMove()
        {
            if (m_stateController.currentState == StateDefinition.GAME_TREASURE_THINK)
                return true;

            return false;
        }

        public override AnimationState AnimationState
        {
            get
            {
                return AnimationState.IDLE_ALT0;
            }
        }
    }
}
