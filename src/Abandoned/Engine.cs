using UnityEngine.SceneManagement;

namespace Abandoned
{
    /// <summary>
    /// Shortcuts to the running chapter: its Map and the active scene's name.
    /// </summary>
    public static class Engine
    {
        public static Map Map => Map.Instance;

        public static string Name => SceneManager.GetActiveScene().name;
    }
}
