/*
 * Base state with empty enter, update and exit hooks that subclasses override as needed.
 */
namespace Solvavan9.Scripting.States
{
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
