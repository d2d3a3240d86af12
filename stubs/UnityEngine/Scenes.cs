// Stand-in for the Unity engine: scene loading and the UI image.
using System;

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene.</summary>
    public struct Scene
    {
        public string name;
    }

    /// <summary>The scene asked for replaces the running one on the next frame.</summary>
    public static class SceneManager
    {
        internal static string next;
        static Scene active;

        /// <summary>
        /// Unity also passes a LoadSceneMode; this stub passes only the scene.
        /// </summary>
        public static event Action<Scene> sceneLoaded;

        public static void LoadScene(string sceneName) => next = sceneName;

        public static Scene GetActiveScene() => active;

        internal static void Load()
        {
            active = new Scene { name = next };
            next = null;
            sceneLoaded?.Invoke(active);
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>A UI image; nothing is drawn.</summary>
    public class Image : Component
    {
        public Sprite sprite;
    }
}
