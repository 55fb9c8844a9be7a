// Stand-in for UnityEngine.SceneManagement.SceneManager: scenes have no stored contents here, so loading
// a scene destroys the live root objects not kept by DontDestroyOnLoad and makes it the active scene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        private static Scene s_Active = new Scene("Main", 0);

        public static int sceneCount
        {
            get { return 1; }
        }

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene("Scene" + sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // An additive load does nothing in this stub; Unity loads the scene next to the scenes
            // already open.
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in s_Active.GetRootGameObjects())
                {
                    if (!root.m_DontDestroyOnLoad) Object.Destroy(root);
                }
                // The build index is always 0 here, even after LoadScene(int); Unity reports the
                // scene's index in the build settings.
                s_Active = new Scene(sceneName, 0);
                Time.LevelLoaded();
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation(true);
        }

        internal static void Reset()
        {
            s_Active = new Scene("Main", 0);
        }
    }
}
