// Stand-in for Unity's scene management: scenes are built in code by builders that the start registers;
// a load happens at the end of the frame (unload what is not kept, build, Awake/OnEnable, sceneLoaded).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static (string name, AsyncOperation op)? pending;
        private static Scene active;

        // Unity types it UnityAction<Scene, LoadSceneMode>; the game only subscribes method groups, so Action serves.
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Registers the code that builds the scene NAME (creates its objects and components).</summary>
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pending = (sceneName, op);
            return op;
        }

        internal static void LoadPending()
        {
            if (pending is not { } p) return;
            pending = null;
            foreach (var r in Engine.roots.ToArray())
                if (!r.gameObject.kept) Engine.DestroyNow(r.gameObject, true);
            active = new Scene { name = p.name };
            Engine.building = true;
            try { builders[p.name](); }
            catch (Exception e) { Engine.LogException(e); }
            finally { Engine.EndBuild(); }
            p.op.isDone = true;
            foreach (var d in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
                try { ((Action<Scene, LoadSceneMode>)d)(active, LoadSceneMode.Single); }
                catch (Exception e) { Engine.LogException(e); }
        }

        internal static void Clear() { pending = null; sceneLoaded = null; active = default; }
    }
}
