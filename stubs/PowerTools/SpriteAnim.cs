// Stand-in for PowerTools (PowerSprite animation tools for Unity). src/ only imports the namespace
// (TreasureDescriptionView) and calls nothing in it; its animation component is here, empty, so that the
// namespace exists.
using UnityEngine;

namespace PowerTools
{
    public class SpriteAnim : MonoBehaviour { }
}
