// Stand-in for the Unity engine (UnityEngine.RenderSettings, QualitySettings): plain holders, written for this project's callers.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Material skybox { get; set; }
    }

    public static class QualitySettings
    {
        public static int masterTextureLimit { get; set; }
    }
}
