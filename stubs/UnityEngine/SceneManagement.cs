// Stand-in for Unity's scene manager. Unity itself cannot be had here: a scene is only an index
// and a name (from UnityStandIn.Engine.SceneNames); a host builds each scene's objects when
// sceneLoaded is raised.
using System.Linq;
using UnityEngine.Events;
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
        public bool IsValid() { return buildIndex >= 0; }
        public static bool operator ==(Scene a, Scene b) { return a.buildIndex == b.buildIndex; }
        public static bool operator !=(Scene a, Scene b) { return a.buildIndex != b.buildIndex; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return buildIndex; }
    }

    public static class SceneManager
    {
        private static Scene active = new Scene { buildIndex = -1 };
        internal static int? pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static Scene GetSceneByName(string name)
        {
            int index = System.Array.IndexOf(Engine.SceneNames, name);
            return index < 0 ? new Scene { buildIndex = -1 } : new Scene { buildIndex = index, name = name };
        }

        /// <summary>As in Unity, the load takes effect at the end of the current frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex; }

        internal static void LoadPending()
        {
            if (pending == null) return;
            int index = pending.Value;
            pending = null;
            foreach (GameObject go in GameObject.all.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
                Object.Destroy(go);
            active = new Scene { buildIndex = index, name = index < Engine.SceneNames.Length ? Engine.SceneNames[index] : "Scene" + index };
            Time.timeSinceLevelLoad = 0;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Clear()
        {
            active = new Scene { buildIndex = -1 };
            pending = null;
            sceneLoaded = null;
        }
    }
}
