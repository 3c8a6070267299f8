// Stand-in for the engine's scene management: the host registers each scene as a builder in code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;

        internal SceneManager.Data data => SceneManager.Get(handle);
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        internal bool building => data != null && data.building;

        public GameObject[] GetRootGameObjects()
        {
            Scene self = this;
            return Host.LiveObjects().Where(g => g.sceneRef == self && g.transform.parent == null).ToArray();
        }

        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        internal class Data
        {
            public string name;
            public int handle;
            public bool loaded, building;
        }

        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly List<Data> Loaded = new List<Data>();
        private static Data _active, _building;
        private static int _nextHandle;

        /// <summary>Registers a scene that the host builds in code when the game loads it.</summary>
        public static void Register(string name, Action build)
        {
            Builders[name] = build;
        }

        internal static Data Get(int handle) => handle == 0 ? null : Loaded.FirstOrDefault(d => d.handle == handle);

        internal static Scene? SceneForNewObject
        {
            get
            {
                Data target = _building ?? _active ?? (_active = Create("Untitled"));
                return new Scene { handle = target.handle };
            }
        }

        private static Data Create(string name)
        {
            var data = new Data { name = name, handle = ++_nextHandle, loaded = true };
            Loaded.Add(data);
            return data;
        }

        internal static void Clear()
        {
            Loaded.Clear();
            _active = _building = null;
        }

        public static Scene GetActiveScene() => new Scene { handle = (_active ?? (_active = Create("Untitled"))).handle };

        public static Scene GetSceneByName(string name) => new Scene { handle = Loaded.FirstOrDefault(d => d.name == name)?.handle ?? 0 };

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);

        public static void LoadScene(string name, LoadSceneMode mode) => Host.Defer(() => Load(name, mode));

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Host.Defer(() =>
            {
                Load(name, mode);
                op.Finish();
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string name) => UnloadSceneAsync(GetSceneByName(name));

        /// <summary>
        /// An invalid scene is skipped quietly here, and the only loaded scene is unloaded like any
        /// other; Unity throws an ArgumentException for an invalid scene and refuses to unload the
        /// last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            Host.Defer(() =>
            {
                Unload(scene.data);
                op.Finish();
            });
            return op;
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (!Builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (Data data in Loaded.ToList()) Unload(data);
            }
            Data scene = Create(name);
            if (mode == LoadSceneMode.Single || _active == null) _active = scene;
            _building = scene;
            scene.building = true;
            try
            {
                build();
            }
            finally
            {
                _building = null;
                scene.building = false;
            }
            Host.WakeScene(new Scene { handle = scene.handle });
        }

        private static void Unload(Data data)
        {
            if (data == null) return;
            var scene = new Scene { handle = data.handle };
            foreach (GameObject root in scene.GetRootGameObjects()) Host.DestroyNow(root);
            Loaded.Remove(data);
            data.loaded = false;
            if (_active == data) _active = Loaded.LastOrDefault();
        }
    }
}
