// Stand-in for Unity's Renderer components: the material and the switch the game sets (nothing is
// drawn). A renderer's material is its own placeholder, as Unity hands out a copy per renderer.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        public Material material { get { return sharedMaterial ?? (sharedMaterial = new Material { name = name + " material" }); } set { sharedMaterial = value; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public float playbackSpeed { get; set; } = 1f;
    }
}
