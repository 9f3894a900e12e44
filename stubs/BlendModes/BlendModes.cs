// Stand-in for Blend Modes (the BlendModes asset for Unity): the blend mode enum (the modes src/ names) and the
// BlendModeEffect component, which keeps the mode set on it. Nothing is drawn.
using UnityEngine;

namespace BlendModes
{
    public enum BlendMode { Normal, ColorDodge, DarkerColor, Exclusion, HardMix, Overlay }

    public class BlendModeEffect : MonoBehaviour
    {
        public BlendMode BlendMode { get; set; }
    }
}
