public partial class CnCController
{
    // The swipe a finger (or an arrow key) gives; the input reports it as an int (see BusterBlade9001).
    public enum CnCSwipeDirection
    {
        NONE = 0,
        SWIPE_UP = 2,
        SWIPE_DOWN = 3,
        SWIPE_LEFT = 4,
        SWIPE_RIGHT = 5,
    }
}
