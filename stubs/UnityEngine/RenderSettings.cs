// Stand-in for Unity's RenderSettings: the scene's skybox material is kept (nothing is drawn).
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
