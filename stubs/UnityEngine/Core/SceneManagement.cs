// Stand-in for Unity's UnityEngine.SceneManagement. There are no scene files: loading a scene destroys
// the root objects not kept by DontDestroyOnLoad, makes the scene active, runs the host's hook for that
// scene name (EngineHost.SceneHooks, which puts in what the scene holds) and raises sceneLoaded.
// A load asked for during a frame happens at the end of that frame, as in Unity.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name
        {
            get { return m_Name; }
        }

        public int buildIndex
        {
            get { return EngineHost.BuildScenes.IndexOf(m_Name); }
        }

        public bool isLoaded
        {
            get { return m_Name == SceneManager.ActiveSceneName; }
        }

        public GameObject[] GetRootGameObjects()
        {
            string n = m_Name;
            return EngineHost.AllGameObjects().Where(g => g.transform.parent == null && g.m_Scene == n).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static string ActiveSceneName = "";
        private static string s_Pending;
        private static AsyncOperation s_PendingOperation;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void ResetScenes()
        {
            ActiveSceneName = "";
            s_Pending = null;
            s_PendingOperation = null;
            sceneLoaded = null;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveSceneName);
        }

        public static void LoadScene(string sceneName)
        {
            s_Pending = sceneName;
            s_PendingOperation = null;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(EngineHost.BuildScenes[sceneBuildIndex]);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            s_PendingOperation = op;
            s_Pending = sceneName;
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(EngineHost.BuildScenes[sceneBuildIndex]);
        }

        /// <summary>Called by the frame loop at the end of each frame. An async load reports 0.9 for one
        /// frame, then waits for allowSceneActivation before the scene comes in.</summary>
        internal static void FinishPendingLoad()
        {
            if (s_Pending == null)
                return;
            AsyncOperation op = s_PendingOperation;
            if (op != null && (op.m_Progress < 0.9f || !op.allowSceneActivation))
            {
                op.m_Progress = 0.9f;
                return;
            }
            string name = s_Pending;
            s_Pending = null;
            s_PendingOperation = null;
            Load(name);
            if (op != null)
            {
                op.m_Progress = 1f;
                op.m_Done = true;
            }
        }

        /// <summary>Loads a scene now (the host's boot scene).</summary>
        internal static void Load(string name)
        {
            foreach (GameObject go in EngineHost.AllGameObjects().Where(g => g.transform.parent == null && !g.m_DontDestroyOnLoad))
                EngineHost.DestroyNow(go);
            ActiveSceneName = name;
            Action hook;
            if (EngineHost.SceneHooks.TryGetValue(name, out hook))
                hook();
            if (sceneLoaded != null)
                sceneLoaded(GetActiveScene(), LoadSceneMode.Single);
        }
    }
}
