// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera looking at its x/y; screen points map
// linearly onto the view (height 2*orthographicSize, width times Screen aspect). Camera.main is the first enabled
// camera tagged "MainCamera"; as in Unity's default scene, one named "Main Camera" exists when none was made.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (var o in EngineLoop.LiveObjects(typeof(Camera)))
                    if (((Camera)o).enabled && ((Camera)o).tag == "MainCamera") return (Camera)o;
                var g = new GameObject("Main Camera");
                g.tag = "MainCamera";
                g.transform.position = new Vector3(0f, 0f, -10f);
                return g.AddComponent<Camera>();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width * 0.5f) * unit, c.y + (p.y - Screen.height * 0.5f) * unit, c.z + p.z);
        }
    }
}
