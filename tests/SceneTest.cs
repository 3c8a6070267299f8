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

        /// <summary>When set, a test fails if any script threw while the player played.</summary>
        protected virtual bool ScriptsMustNotThrow => false;

        public void Dispose()
        {
            Exception[] thrown = Host.Exceptions.ToArray();
            Host.Reset();
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
            if (ScriptsMustNotThrow)
            {
                Assert.Empty(thrown);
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

        /// <summary>Presses the mouse over a world point for a frame.</summary>
        protected static void Down(Vector3 world)
        {
            Input.SetMouse(ChapterScene.Current.Camera.WorldToScreenPoint(world));
            Input.SetButton(0, true);
            Host.Frame();
        }

        /// <summary>Clicks each world point in turn: a frame pressed, a frame released.</summary>
        protected static void Press(params Vector3[] worlds)
        {
            foreach (Vector3 world in worlds)
            {
                Down(world);
                Input.SetButton(0, false);
                Host.Frame();
            }
        }
    }
}
