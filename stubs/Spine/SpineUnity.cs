// Stand-in for Spine.Unity (the Spine runtime for Unity). src/ only imports the namespace (PlayerPreview) and
// calls nothing in it; its main component is here, empty, so that the namespace exists.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour { }
}
