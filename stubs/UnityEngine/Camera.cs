// Stand-in for Unity's Camera component: no rendering; Camera.main is the first enabled camera
// tagged "MainCamera", as in Unity. With no display, pixelWidth is what the host sets (0 unless set).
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
    }
}
