// Stand-in for UnityEngine's TextAsset, Resources and SceneManager. Resources reads text files from the
// Resources folder copied beside the build; scenes are built in code by the host, which registers them by name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        /// <summary>Loads Resources/path.* as text; null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
            {
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) } as T;
            }
            return null;
        }

        public static void UnloadAsset(Object asset)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static Scene s_active;
        private static string s_pending;

        /// <summary>Host: how to build the scene of this name.</summary>
        public static void RegisterScene(string name, Action build)
        {
            s_scenes[name] = build;
        }

        public static Scene GetActiveScene()
        {
            return s_active;
        }

        /// <summary>Replaces the scene's objects with a fresh load at the start of the next frame.</summary>
        public static void LoadScene(string name)
        {
            s_pending = name;
        }

        internal static void LoadPending()
        {
            if (s_pending == null)
            {
                return;
            }
            string name = s_pending;
            s_pending = null;
            s_active = new Scene { name = name };
            EngineLoop.Load(s_scenes[name]);
        }
    }
}
