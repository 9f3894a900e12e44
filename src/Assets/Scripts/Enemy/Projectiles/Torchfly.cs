/// <summary>
/// A Firefly whose sorting-order setter only defers to the base.
/// </summary>
public class Torchfly : Firefly
{ 
    public override void setSortingOrder(int p_sortingOrder)
    {
        base.setSortingOrder(p_sortingOrder);
    }
}
