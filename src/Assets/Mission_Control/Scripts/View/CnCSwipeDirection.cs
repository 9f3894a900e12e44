public partial class CnCController
{
    // the input reports it as an int (see BusterBlade9001)
    public enum CnCSwipeDirection
    {
        NONE = 0,
        SWIPE_UP = 2,
        SWIPE_DOWN = 3,
        SWIPE_LEFT = 4,
        SWIPE_RIGHT = 5,
    }
}
