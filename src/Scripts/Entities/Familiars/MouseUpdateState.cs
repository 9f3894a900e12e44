// Mousse's one state (Mouse.State.UPDATE). Mousse runs her path along the floors, walls and ceilings herself
// (Mouse.update: Move, UpdateAttack); the state only stands for her being at work.
public class MouseUpdateState : EntityState
{
    public MouseUpdateState(Mouse p_mouse) : base(p_mouse)
    {
    }
}
