public partial class Player
{
    // The floors the room transition puts the player on (TransitionScreen): Back, the bottom floor; Front, the
    // floor above it, which the taller iPhone X screen shows.
    public static class SpawnDirection
    {
        public const int Back = 0;
        public const int Front = 1;
    }
}
