// Stand-in for Unity's Camera component: no rendering; Camera.main is the first enabled camera
// tagged "MainCamera", as in Unity. With no display, pixelWidth and pixelHeight are what the host
// sets (0 unless set); WorldToScreenPoint is a plain perspective projection onto that screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        public int pixelWidth { get; set; }
        public int pixelHeight { get; set; }
        public float fieldOfView { get; set; } = 60f;

        // Pixels from the bottom-left corner, and the distance in front of the camera as z.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float focal = pixelHeight / 2f / (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float z = Mathf.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
            return new Vector3(pixelWidth / 2f + p.x / z * focal, pixelHeight / 2f + p.y / z * focal, p.z);
        }
    }
}
