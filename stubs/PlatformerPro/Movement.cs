// Stand-in for PlatformerPro's movements (Platformer PRO): Movement, SpecialMovement, GroundMovement_Digital,
// GroundMovement_Physics and AirMovement_Digital, the members src uses plus DoMove, through which the Character
// asks the movement in charge to set this frame's velocity from the input.
using UnityEngine;

namespace PlatformerPro
{
    public abstract class Movement : MonoBehaviour
    {
        protected Character character;

        public virtual Movement Init(Character character)
        {
            this.character = character;
            return this;
        }

        public virtual AnimationState AnimationState { get { return AnimationState.IDLE; } }

        // Sets the character's velocity for this frame (gravity and collisions are the Character's).
        public virtual void DoMove() { }
    }

    // Takes over from the ground and air movements while WantsSpecialMove() is true; this plain one stands still.
    public abstract class SpecialMovement : Movement
    {
        public virtual bool WantsSpecialMove() { return false; }

        public override void DoMove() { character.SetVelocityX(0f); }
    }

    public abstract class GroundMovement : Movement
    {
        // Turns the character to face the given direction (1 right, -1 left).
        public void resetFacingDirection(int direction)
        {
            Character c = character != null ? character : GetComponentInParent<Character>();
            if (c != null && direction != 0) c.LastFacedDirection = direction > 0 ? 1 : -1;
        }
    }

    // Walks at a constant speed in the input's direction.
    public class GroundMovement_Digital : GroundMovement
    {
        public float speed = 3f;

        public override void DoMove() { character.SetVelocityX(character.InputX * speed); }

        public override AnimationState AnimationState
        {
            get { return character != null && character.Velocity.x != 0f ? AnimationState.WALK : AnimationState.IDLE; }
        }
    }

    // Accelerates toward maxSpeed in the input's direction and slides when the input stops or turns.
    public class GroundMovement_Physics : GroundMovement
    {
        public float maxSpeed = 3f;
        public float acceleration = 8f;

        public override void DoMove()
        {
            float vx = Mathf.MoveTowards(character.Velocity.x, character.InputX * maxSpeed, acceleration * TimeManager.FrameTime);
            character.SetVelocityX(vx);
        }

        public override AnimationState AnimationState
        {
            get
            {
                if (character == null) return AnimationState.IDLE;
                float vx = character.Velocity.x;
                int dir = character.InputX;
                if (vx == 0f) return AnimationState.IDLE;
                if (dir == 0) return AnimationState.SLIDE;
                if (dir != (vx > 0f ? 1 : -1)) return AnimationState.SLIDE_DIR_CHANGE;
                return AnimationState.WALK;
            }
        }
    }

    // Steers in the air at airSpeed; Jump() starts a jump that rises jumpHeight under the character's gravity.
    public class AirMovement_Digital : Movement
    {
        public float airSpeed = 3f;
        public float jumpHeight = 1.75f;

        bool m_jumping;

        internal void Jump()
        {
            m_jumping = true;
            character.m_velocity.y = Mathf.Sqrt(2f * Mathf.Abs(character.gravity) * jumpHeight);
        }

        internal void Landed() { m_jumping = false; }

        public override void DoMove() { character.SetVelocityX(character.InputX * airSpeed); }

        public override AnimationState AnimationState
        {
            get
            {
                float vy = character != null ? character.Velocity.y : 0f;
                if (vy > 0.5f) return m_jumping ? AnimationState.JUMP : AnimationState.AIRBORNE;
                if (vy > -0.5f) return AnimationState.AIRBORNE;
                return AnimationState.FALL;
            }
        }
    }
}
