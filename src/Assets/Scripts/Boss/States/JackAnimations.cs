/// <summary>
/// Animation clip names kept as constants, so callers share one spelling.
/// </summary>
public static class JackAnimations
{
    public const string damaged = "damaged";
    public const string laughLoop = "laugh-loop";
    public const string magicHandsLoop = "magic-hands-loop";
    public const string spawnInvincible = "spawn-invincible";
    public const string summonBombs = "summon-bombs";
    public const string teleport = "teleport";
}
