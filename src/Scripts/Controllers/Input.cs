/*
 * Feeds an auto-running character from one-shot swipes or arrow keys. Each frame, Update samples
 * the mouse or touch through getSwipeDirection and reads the arrow keys. Left and right set a
 * lasting horizontal direction, while up and down set jump and fall flags that last a single
 * frame. The overridden axis and button getters expose these values, gated by autoMove and, for
 * most of them, by the current CnCState's updateEntities, so the character halts while the state
 * freezes entities. Alternate axes, run, pause, key binding and saving return neutral values.
 */
namespace PlatformerPro
{
    using UnityEngine;

    public class TalvanixInput : Input
    {
        bool m_active;
        public bool m_autoMove;
        /// <summary>
        /// Holds the direction from before the latest Update, so HorizontalAxisState can report the
        /// frame on which the direction flipped.
        /// </summary>
        int m_lastHorizontalDirection;
        int m_horizontalDirection;
        bool m_isJumping;
        bool m_isFalling;
        bool m_didAction;
        /// <summary>
        /// Holds the swipe enum value resolved in the latest active Update, or NONE when nothing
        /// happened.
        /// </summary>
        int m_lastSwipeDir;
        Vector2 fingerStartPos = Vector2.zero;
        /// <summary>
        /// Measured in screen pixels, because it is compared against distances between mouse
        /// positions.
        /// </summary>
        float minSwipeDist = 10f;
        /// <summary>
        /// Only stored and exposed here.
        /// </summary>
        bool m_resetFacingDir;

        ApplicationController m_appController;
        StateController m_stateController;
        int m_direction;
        /// <summary>
        /// Armed on press and disarmed once a swipe fires, so one press yields at most one swipe.
        /// </summary>
        bool m_calculateSwipe;

        public bool active { get { return m_active; } set { m_active = value; } }
        public int horizontalDirection { get { return m_horizontalDirection; } set { m_horizontalDirection = value; } }
        public bool isJumping { get { return m_isJumping; } }
        public bool isFalling { get { return m_isFalling; } }
        public bool didAction { get { return m_didAction; } }
        public int lastSwipeDir { get { return m_lastSwipeDir; } }
        public bool autoMove { get { return m_autoMove; } set { m_autoMove = value; } }
        public bool resetFacingDir { get { return m_resetFacingDir; } set { m_resetFacingDir = value; } }

        private void Start()
        {
            // Defaults are active, auto-moving and facing right.
            m_active = true;
            m_autoMove = true;
            m_horizontalDirection = 1;
            m_appController = Singleton<ApplicationController>.Instance;
            m_stateController = m_appController.GetController<StateController>();
        }

        public void Update()
        {
            // While inactive, the one-frame flags are cleared so every getter reports no jump,
            // fall or action; the horizontal direction is kept.
            if (!m_active)
            {
                m_isFalling = false;
                m_isJumping = false;
                m_didAction = false;
                return;
            }

            // Captured before any change this frame, so that a flip from 1 to -1 shows as DOWN
            // rather than HELD.
            m_lastHorizontalDirection = m_horizontalDirection;

            m_isFalling = false;
            m_isJumping = false;
            m_didAction = false;

            // Must be called every frame, because it tracks when a press starts and when the drag
            // passes the threshold.
            int dir = getSwipeDirection();

            // The checks run in order and each overwrites dir, so a later match wins. If the Right
            // and Left arrows are pressed together, the direction ends at -1 and dir ends as
            // SWIPE_LEFT.
            if (dir == (int)CnCController.CnCSwipeDirection.SWIPE_RIGHT || UnityEngine.Input.GetKeyDown(KeyCode.RightArrow))
            {
                m_horizontalDirection = 1;
                m_didAction = true;
                dir = (int)CnCController.CnCSwipeDirection.SWIPE_RIGHT;
            }

            if (dir == (int)CnCController.CnCSwipeDirection.SWIPE_LEFT || UnityEngine.Input.GetKeyDown(KeyCode.LeftArrow))
            {
                m_horizontalDirection = -1;
                m_didAction = true;
                dir = (int)CnCController.CnCSwipeDirection.SWIPE_LEFT;
            }

            if (dir == (int)CnCController.CnCSwipeDirection.SWIPE_UP || UnityEngine.Input.GetKeyDown(KeyCode.UpArrow))
            {
                m_isJumping = true;
                m_didAction = true;
                dir = (int)CnCController.CnCSwipeDirection.SWIPE_UP;
            }

            if (dir == (int)CnCController.CnCSwipeDirection.SWIPE_DOWN || UnityEngine.Input.GetKeyDown(KeyCode.DownArrow))
            {
                // Down overrides an up from the same frame: the jump flag is cleared and only the
                // fall remains.
                m_isFalling = true;
                m_isJumping = false;
                m_didAction = true;
                dir = (int)CnCController.CnCSwipeDirection.SWIPE_DOWN;
            }

            // When nothing matched, dir is still the NONE value from getSwipeDirection.
            m_lastSwipeDir = dir;
        }

        public override float HorizontalAxis
        {
            get
            {
                if (!m_autoMove) 
                    return 0;

                CnCState state = m_stateController.getState() as CnCState;
                // Returns ±1 only while the state lets entities update, so the run stops during
                // frozen states even with autoMove on.
                if (state.updateEntities)
                    return m_horizontalDirection;

                return 0;
            }
        }

        public override int HorizontalAxisDigital
        {
            get
            {
                if (!m_autoMove) 
                    return 0;

                CnCState state = m_stateController.getState() as CnCState;
                if (state.updateEntities)
                    return m_horizontalDirection;

                return 0;
            }
        }

        public override ButtonState HorizontalAxisState
        {
            get 
            {
                if (!m_autoMove) 
                    return ButtonState.NONE;

                // Not gated by state: HELD when the direction is unchanged between the last two
                // Updates, DOWN on the frame it changed.
                if (m_lastHorizontalDirection == m_horizontalDirection)
                    return ButtonState.HELD;
                else
                    return ButtonState.DOWN;
            }
        }

        public override float VerticalAxis
        {
            get
            {
                // The vertical axes report -1 only on the frame a downward swipe or the Down arrow
                // happened, with no state check.
                return isFalling ? -1 : 0;
            }
        }

        public override int VerticalAxisDigital
        {
            get
            {
                return isFalling ? -1 : 0;
            }
        }

        public override ButtonState VerticalAxisState
        {
            get 
            {
                CnCState state = m_stateController.getState() as CnCState;
                // A downward swipe reports DOWN here and also on ActionButton below, for that
                // single frame.
                if (state.updateEntities && isFalling)
                {
                    return ButtonState.DOWN;
                }
                else
                {
                    return ButtonState.UP;
                }
            }
        }

        public override float AltHorizontalAxis
        {
            get
            {
                return 0;
            }
        }

        public override int AltHorizontalAxisDigital
        {
            get
            {
                return 0;
            }
        }

        public override ButtonState AltHorizontalAxisState
        {
            get
            {
                return ButtonState.UP;
            }
        }

        public override float AltVerticalAxis
        {
            get
            {
                return 0;
            }
        }

        public override int AltVerticalAxisDigital
        {
            get
            {
                return 0;
            }
        }

        public override ButtonState AltVerticalAxisState
        {
            get
            {
                return ButtonState.UP;
            }
        }

        public override ButtonState JumpButton
        {
            get
            {
                CnCState state = m_stateController.getState() as CnCState;
                // Jump is DOWN only on the frame of the upward swipe or key and is never HELD, so
                // a swipe acts like a tap.
                if (state.updateEntities && isJumping)
                {
                    return ButtonState.DOWN;
                }
                else
                {
                    return ButtonState.UP;
                }
            }
        }

        public override ButtonState RunButton
        {
            get
            {
                return ButtonState.UP;
            }
        }

        public override ButtonState PauseButton
        {
            get
            {
                return ButtonState.UP;
            }
        }

        public override ButtonState ActionButton
        {
            get
            {
                CnCState state = m_stateController.getState() as CnCState;
                if (state.updateEntities && isFalling)
                {
                    return ButtonState.DOWN;
                }
                else
                {
                    return ButtonState.UP;
                }
            }
        }

        public override bool AnyKey
        {
            get
            {
                return false;
            }
        }

        public override ButtonState GetActionButtonState(int buttonIndex)
        {
            return ButtonState.UP;
        }

        /// <summary>
        /// Forced states are ignored.
        /// </summary>
        public override void ForceButtonState(int index, ButtonState state)
        {

        }

        /// <summary>
        /// Rebinding always returns false.
        /// </summary>
        public override bool SetAxis(KeyType type, string axis, bool reverseAxis)
        {
            return false;
        }

        public override bool SetKey(KeyType type, KeyCode keyCode)
        {
            return false;
        }

        public override bool SetKey(KeyType type, KeyCode keyCode, int keyNumber)
        {
            return false;
        }

        public override KeyCode GetKeyForType(KeyType type, int keyNumber)
        {
            return KeyCode.None;
        }

        public override string GetAxisForType(KeyType type)
        {
            return string.Empty;
        }

        public override bool SaveInputData()
        {
            return false;
        }

        public override bool LoadInputData(string dataName)
        {
            return false;
        }

        public override void LoadInputData(StandardInputData data)
        {
            
        }

        /// <summary>
        /// Returns NONE except on the one frame in which the drag first passes minSwipeDist, and
        /// then returns the dominant axis. For example, a drag from (100,100) to (105,130) covers
        /// about 30.4 pixels, which is over 10; since |30| &gt; |5| it yields SWIPE_UP.
        /// </summary>
        public int getSwipeDirection()
        {
            int direction = (int)CnCController.CnCSwipeDirection.NONE;

            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                fingerStartPos = UnityEngine.Input.mousePosition;
                m_calculateSwipe = true;
            }

            if (UnityEngine.Input.GetMouseButton(0))
            {
                Vector2 fingerPos = UnityEngine.Input.mousePosition;
                float dist = (fingerPos - fingerStartPos).magnitude;
                // Later frames of the same drag skip this block until the next press re-arms it.
                if(m_calculateSwipe && dist > minSwipeDist)
                {
                    m_calculateSwipe = false;
                    Vector2 dir = fingerPos - fingerStartPos;
                    Vector2 swipeDir = Vector2.zero;
                    // A tie between |x| and |y| resolves to the vertical axis.
                    if(Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
                    {
                        swipeDir = Vector2.right * Mathf.Sign(dir.x);
                    }
                    else
                    {
                        swipeDir = Vector2.up * Mathf.Sign(dir.y);
                    }

                    // Exactly one component of swipeDir is ±1 here, so only one of the two
                    // assignments applies.
                    if (System.Math.Abs(swipeDir.x) > float.Epsilon)
                    {
                        direction = swipeDir.x > 0 ? (int)CnCController.CnCSwipeDirection.SWIPE_RIGHT : (int)CnCController.CnCSwipeDirection.SWIPE_LEFT;
                    }

                    if (System.Math.Abs(swipeDir.y) > float.Epsilon)
                    {
                        direction = swipeDir.y > 0 ? (int)CnCController.CnCSwipeDirection.SWIPE_UP : (int)CnCController.CnCSwipeDirection.SWIPE_DOWN;
                    }

                }
            }

            return direction;
        }
    }

}
