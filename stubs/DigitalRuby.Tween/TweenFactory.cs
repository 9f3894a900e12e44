// Stand-in for DigitalRuby.Tween (Tween library by Digital Ruby): its three users in src/ only import the
// namespace and call nothing from it, so the stand-in is the namespace alone (anchored by this empty type).
namespace DigitalRuby.Tween
{
    internal static class TweenFactory { }
}
