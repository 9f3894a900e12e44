// Stand-in for Unity Ads' UnityEngine.Advertisements namespace: the game only imports it (its ads go through the
// EasyMobile Advertising stand-in); the ad result is the one type here so that the namespace exists.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
}
