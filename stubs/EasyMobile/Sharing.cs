// Stand-in for EasyMobile's Sharing module (native share sheet): a share is logged; a screenshot is a blank
// texture the size of the screen (nothing is rendered here).
using UnityEngine;

namespace EasyMobile
{
    public static class Sharing
    {
        public static Texture2D CaptureScreenshot()
        {
            return new Texture2D(Screen.width, Screen.height);
        }

        public static void ShareTexture2D(Texture2D p_texture, string p_filename, string p_message, string p_subject)
        {
            Debug.Log("[Sharing] image " + p_filename + ".png shared: " + p_message);
        }
    }
}
