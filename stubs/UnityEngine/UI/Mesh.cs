// Stand-in for UnityEngine's Mesh (Unity engine), as TextMeshPro's mesh info hands it out: it holds vertices.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
    }
}
