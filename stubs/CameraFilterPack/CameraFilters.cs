// Stand-in for Camera Filter Pack (full-screen camera effects for Unity): the three filter components src/
// uses, with the fields it sets or tweens. Plain components: the values are kept, nothing is drawn.
using UnityEngine;

public class CameraFilterPack_Blur_Focus : MonoBehaviour
{
    public float CenterX;
    public float CenterY;
}

public class CameraFilterPack_Distortion_Wave_Horizontal : MonoBehaviour
{
    public float WaveIntensity = 32f;
}

public class CameraFilterPack_Pixel_Pixelisation : MonoBehaviour
{
    public float _Pixelisation = 8f;
    public float _SizeX = 1f;
    public float _SizeY = 1f;
}
