// Stand-in for PlatformerPro's platforms (Platformer PRO): Platform and UpAndDownPlatform as the project's
// UpAndDownPlatformWithReturn uses them. Init runs at Start; a Character standing on a platform's collider
// activates it (ACTIVATE_ON_STAND) and deactivates it when it leaves (DEACTIVATE_ON_LEAVE). DoMove moves the
// platform up and down between bottomExtent and topExtent at speed.
using UnityEngine;

namespace PlatformerPro
{
    public enum PlatformActivationType { NONE, ACTIVATE_ON_STAND }
    public enum PlatformDeactivationType { NONE, DEACTIVATE_ON_LEAVE }

    public class Platform : MonoBehaviour
    {
        public PlatformActivationType automaticActivation;
        public PlatformDeactivationType automaticDeactivation;

        public bool Activated { get; set; }

        protected void Start() { Init(); }

        protected virtual void Init() { }

        internal void CharacterStanding(bool standing)
        {
            if (standing && automaticActivation == PlatformActivationType.ACTIVATE_ON_STAND) Activated = true;
            if (!standing && automaticDeactivation == PlatformDeactivationType.DEACTIVATE_ON_LEAVE) Activated = false;
        }
    }

    public class UpAndDownPlatform : Platform
    {
        public float speed = 1f;
        public float topExtent;
        public float bottomExtent;

        protected Transform myTransform;

        protected override void Init()
        {
            myTransform = transform;
        }

        protected void DoMove()
        {
            float y = myTransform.position.y + speed * TimeManager.FrameTime;
            if (y > topExtent) { y = topExtent - (y - topExtent); speed = -Mathf.Abs(speed); }
            else if (y < bottomExtent) { y = bottomExtent + (bottomExtent - y); speed = Mathf.Abs(speed); }
            myTransform.position = new Vector3(myTransform.position.x, y, myTransform.position.z);
        }
    }
}
