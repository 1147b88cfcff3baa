// Engine stand-in (plain): the render-pipeline members the game sets.
namespace UnityEngine.Rendering
{
    public sealed class DebugManager
    {
        public static DebugManager instance { get; } = new();
        public bool enableRuntimeUI { get; set; } = true;
    }

    public class Volume : Behaviour
    {
        public float weight { get; set; } = 1f;
    }
}
