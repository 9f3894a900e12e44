/*
 * Runs the base platform's DoMove while active, and otherwise lowers the platform each frame
 * toward bottomExtent.
 */
using UnityEngine;

namespace PlatformerPro
{
    public class UpAndDownPlatformWithReturn : UpAndDownPlatform
    {
        protected override void Init ()
        {
            base.Init ();

            automaticActivation = PlatformActivationType.ACTIVATE_ON_STAND;
            automaticDeactivation = PlatformDeactivationType.DEACTIVATE_ON_LEAVE;

            // Starts inactive, so the platform stays still until stood on.
            Activated = false;
        }

        void Update ()
        {				
            if (Activated) {
                DoMove ();
            } else {
                if (transform.position.y > bottomExtent) {
                    // Only a positive speed is negated, so later frames keep it downward instead
                    // of toggling the direction.
                    if (speed > 0) {
                        speed *= -1;
                    }

                    float Yspeed = speed * TimeManager.FrameTime;
                    myTransform.Translate (0, Yspeed, 0);

                    // Handles a step that ends below bottomExtent.
                    if (myTransform.position.y < bottomExtent) {
                        float Yremain = Yspeed - (myTransform.position.y - bottomExtent);
                        myTransform.position = new Vector3 (myTransform.position.x, bottomExtent - Yremain, myTransform.position.z);
                    }
                }
            }
        }
    }
}
