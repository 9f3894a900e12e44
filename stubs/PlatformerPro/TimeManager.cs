// Stand-in for PlatformerPro's TimeManager (Platformer PRO): the frame time its movements and platforms use,
// which is Unity's simulated Time.deltaTime here (0 while the game's time scale is 0).
using UnityEngine;

namespace PlatformerPro
{
    public static class TimeManager
    {
        public static float FrameTime { get { return Time.deltaTime; } }
    }
}
