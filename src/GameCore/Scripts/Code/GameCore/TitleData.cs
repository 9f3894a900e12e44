/*
 * Serializable pair of version strings for iOS and Android.
 */
using System;

[Serializable]
public class TitleData
{
    public string iosVersion;
    public string androidVersion;
}
