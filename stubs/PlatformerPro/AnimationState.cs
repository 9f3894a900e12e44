// Stand-in for PlatformerPro's AnimationState (Platformer PRO): the states a Character reports, those src names.
namespace PlatformerPro
{
    public enum AnimationState { IDLE, IDLE_ALT0, WALK, JUMP, AIRBORNE, FALL, SLIDE, SLIDE_DIR_CHANGE }
}
