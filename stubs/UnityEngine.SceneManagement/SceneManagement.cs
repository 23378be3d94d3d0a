// Stand-in for UnityEngine.SceneManagement: scenes are not written here, so loading one calls the
// Loader hook that the host or the tests set (their scene builder), or only logs when none is set.
// Written from the game's calls.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Builds the scene with the given build index; set by the host or the tests.</summary>
        public static Action<int> Loader;

        /// <summary>Loads at once: the returned operation is already done.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (Loader != null) Loader(sceneBuildIndex);
            else Debug.Log("SceneManager: no loader set for scene " + sceneBuildIndex);
            return new AsyncOperation();
        }
    }
}
