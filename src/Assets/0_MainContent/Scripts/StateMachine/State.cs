namespace Solvavan9.Scripting.States
{
    /// <summary>
    /// A state of a state machine: entered, updated each frame, exited.
    /// </summary>
    public class State
    {
        public virtual void enter()
        {
        }

        public virtual void update(float p_delta)
        {
        }

        public virtual void exit()
        {
        }
    }
}
