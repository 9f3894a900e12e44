using System;

// The title data kept on the game server: the newest version of the game on each store.
[Serializable]
public class TitleData
{
    public string iosVersion;
    public string androidVersion;
}
