// Stand-in for the namespace UnityEngine.UI.TextAnim (a text animation add-on): CutsceneView imports it but
// uses none of its types; a namespace exists for other assemblies only when it holds a type.
namespace UnityEngine.UI.TextAnim
{
    internal static class NamespaceMarker { }
}
