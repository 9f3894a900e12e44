/// <summary>
/// Serializable flags, one for each named boss, recording whether it has been defeated; all start
/// false.
/// </summary>
[System.Serializable]
public class PlayerCCBossDefeatData
{
    public bool defeatedGhostBaron;
    public bool defeatedBlazeDevil;
    public bool defeatedNecroScholar;
    public bool defeatedBlastWorm;
    public bool defeatedPyroJack;
    public bool defeatedPhantomKingOmega;
}
