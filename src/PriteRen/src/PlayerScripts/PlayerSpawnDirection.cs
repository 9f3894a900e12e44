public partial class Player
{
    // Back: the bottom floor; Front: the floor above it, which the taller iPhone X screen shows
    public static class SpawnDirection
    {
        public const int Back = 0;
        public const int Front = 1;
    }
}
