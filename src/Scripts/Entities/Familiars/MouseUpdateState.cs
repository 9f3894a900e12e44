// Mousse moves and attacks in Mouse.update; the state only stands for her being at work
public class MouseUpdateState : EntityState
{
    /// <summary>
    /// This class overrides nothing, so it behaves exactly as EntityState does for the given mouse.
    /// </summary>
    public MouseUpdateState(Mouse p_mouse) : base(p_mouse)
    {
    }
}
