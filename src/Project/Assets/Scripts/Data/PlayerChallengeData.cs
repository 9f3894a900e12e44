using System;

// kept in the save for older versions
[Serializable]
public class PlayerChallengeData
{
}
