using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts from an empty engine and its own save folder, builds the chapter scene as the
    /// start does and drives the frame loop.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "abandoned-tests", Guid.NewGuid().ToString("N"));

        protected SceneTest()
        {
            Host.Reset();
            Application.persistentDataPath = DataPath;
        }

        public virtual void Dispose()
        {
            Host.Reset();
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }

        protected string SaveFile(string name) => Path.Combine(DataPath, "saves", name);

        /// <summary>Loads the chapter scene and lets it start.</summary>
        protected ChapterScene Load(Action<ChapterScene> extra = null)
        {
            ChapterScene.Register(extra);
            SceneManager.LoadScene(ChapterScene.Name);
            Host.Run(0.5f);
            return ChapterScene.Current;
        }

        /// <summary>Clicks a world point and lets a second pass.</summary>
        protected static void Click(Vector3 world) => Program.Click(ChapterScene.Current.Camera, world);
    }
}
