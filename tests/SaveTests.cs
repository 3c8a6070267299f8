/*
 * These tests check how the chapter scene saves and restores its state through text files in the
 * test's save folder. LoadSaved builds a study with a chest variomator, a poster multivariant
 * sprite, a lamp activator and a notes controller, and registers them as one save group for a
 * given sub-scene index. Each test then either plays and reads the files the game writes, or
 * writes files first and checks what loading restores. The asserts show the naming: chapter-wide
 * files are "ta1.<kind>.txt", per-sub-scene files add "_<index>" (none for index 0), and shared
 * groups use "ta1.shared.<kind>.txt".
 */
using System;
using System.IO;
using Abandoned;
using Abandoned.Cola;
using Abandoned.Cola.Components;
using Abandoned.Puzzles.Messages;
using Example;
using FenleZo.Abandoned.Controllers;
using FenleZo.Abandoned.Model;
using FenleZo.Abandoned.Model.Managers;
using FenleZo.Abandoned.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class SaveTests : SceneTest
    {
        /// <summary>
        /// World point of the hall's right edge; clicking it walks into the study, as the location
        /// file "Study" in the first test shows.
        /// </summary>
        private static readonly Vector3 HallRight = new Vector3(7.5f, 0);

        /// <summary>
        /// Parts built by LoadSaved, kept so tests can change them before a save or inspect them
        /// after a load.
        /// </summary>
        private Variomator _vario;
        private MultivariantSprite _sprite;
        private StateActivator _activator;
        private CollectableNotesController _notes;

        /// <summary>
        /// Makes the base class fail the test at disposal if any script threw during play.
        /// </summary>
        protected override bool ScriptsMustNotThrow => true;

        private string Read(string name) => File.ReadAllText(SaveFile(name));

        private void Write(string name, string content)
        {
            // SaveFile("") is the saves folder itself, which has to exist before a test writes a
            // file into its fresh data path.
            Directory.CreateDirectory(SaveFile(""));
            File.WriteAllText(SaveFile(name), content);
        }

        /// <summary>What a run writes to the console's error (or normal) output.</summary>
        private static string Capture(bool error, Action run)
        {
            // Swaps the chosen console writer for a StringWriter; the finally block puts the old
            // writer back even when run throws.
            var text = new StringWriter();
            TextWriter old = error ? Console.Error : Console.Out;
            if (error) Console.SetError(text); else Console.SetOut(text);
            try { run(); }
            finally { if (error) Console.SetError(old); else Console.SetOut(old); }
            return text.ToString();
        }

        /// <summary>
        /// Each array left out becomes an empty array rather than null.
        /// </summary>
        internal static SavesManager.SaveGroup Group(AbstractValue[] values, StateActivator[] activators = null, Variomator[] varios = null, MultivariantSprite[] sprites = null) =>
            new SavesManager.SaveGroup { name = "Test", saveValues = values, stateActivators = activators ?? new StateActivator[0], variomators = varios ?? new Variomator[0], multivariantSprites = sprites ?? new MultivariantSprite[0] };

        /// <summary>The chapter scene with a variomator, a multivariant sprite, an activator of the lamp, notes, and the given sub-scene index.</summary>
        private ChapterScene LoadSaved(int sceneIndex, Action<ChapterScene> extra = null) => Load(s =>
        {
            // Room 1 is the study, where the walk through HallRight ends.
            Transform study = s.Rooms[1].transform;
            // The skeleton needs both animations, "closed" and "open", because the variomator is
            // switched between those two states.
            var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            data.SetAnimation("closed", 1);
            data.SetAnimation("open", 1);
            GameObject chest = ChapterScene.Child(study, "Chest");
            chest.AddComponent<SkeletonAnimation>().skeletonDataAsset = data;
            _vario = chest.AddComponent<Variomator>();
            _vario.guid.Value = "chest";
            _vario.SetVarioState("closed");

            _sprite = ChapterScene.Child(study, "Poster").AddComponent<SpriteRenderer>().gameObject.AddComponent<MultivariantSprite>();
            _sprite.guid.Value = "poster";
            // Writes the private variant list; "torn" and "whole" are the only states the sprite
            // is given.
            ChapterScene.Set(_sprite, "_variants", new[] { new MultivariantSprite.Variant { name = "torn" }, new MultivariantSprite.Variant { name = "whole" } });

            GameObject glow = ChapterScene.Child(study, "Glow");
            _activator = glow.AddComponent<StateActivator>();
            // The lamp item drives the activator, and its target is its own glow object, so the
            // glow follows the lamp's value.
            ChapterScene.Set(_activator, "_provider", s.Item);
            ChapterScene.Set(_activator, "_targets", new[] { glow });

            _notes = ChapterScene.Child(s.Managers.transform, "Notes").AddComponent<AudioSource>().gameObject.AddComponent<CollectableNotesController>();
            _notes.notesView = ChapterScene.Child(_notes.transform, "View");
            // Notes start empty so that a test sees only the notes it adds.
            _notes.notes = new string[0];

            var saves = s.Managers.GetComponent<SavesManager>();
            // The index picks the sub-scene suffix of the per-scene files, for example 2 gives
            // "ta1_2".
            saves.sceneIndex = sceneIndex;
            saves.saveGroups = new[] { Group(new AbstractValue[] { s.Item }, new[] { _activator }, new[] { _vario }, new[] { _sprite }) };
            // Runs after the defaults so that a test can replace the save groups.
            extra?.Invoke(s);
        });

        [Fact]
        public void ArrivingInARoomSavesEveryPartUnderSaves()
        {
            // Index 2, plus a shared group holding the hall's right transition under the guid
            // "hall-right".
            var scene = LoadSaved(2, s =>
            {
                Transition right = s.Rooms[0].transform.Find("Transitions/Right").GetComponent<Transition>();
                right.guid.Value = "hall-right";
                s.Managers.GetComponent<SharedSaves>().saveGroups = new[] { Group(new AbstractValue[] { right }) };
            });
            // Every part is moved off its loaded state so that each file proves it was written on
            // arrival.
            _vario.SetVarioState("open");
            _sprite.SetMultivariantState("whole");
            _notes.notes = new[] { "diary" };
            scene.Context.Container.Resolve<MessagesDataBase>().Messages.Add("hello");

            // Entering the study triggers the save.
            Click(HallRight);
            Assert.Equal("Study", Read("ta1.location.txt"));
            // Lamp, chest and poster go to "_2" files, while location, notes and messages stay
            // chapter-wide.
            Assert.Equal("{\"study-lamp\":1.0}", Read("ta1_2.savevalues.txt"));
            Assert.Equal("{\"chest\":\"open\"}", Read("ta1_2.variomators.txt"));
            Assert.Equal("{\"poster\":\"whole\"}", Read("ta1_2.multivariantSprites.txt"));
            Assert.Equal("[\"diary\"]", Read("ta1.notes.txt"));
            Assert.Equal("[\"hello\"]", Read("ta1.messages.txt"));
            Assert.Equal("{\"hall-right\":1.0}", Read("ta1.shared.savevalues.txt"));
            // With index 2 no unsuffixed per-scene file is written.
            Assert.False(File.Exists(SaveFile("ta1.savevalues.txt")));
        }

        [Fact]
        public void StartRestoresEachPartByGuidThenChecksActivatorsAndLoadsSharedLast()
        {
            // Files without a suffix belong to sub-scene index 0, which this test loads; keys such
            // as "gone" have no matching guid.
            Write("ta1.location.txt", "Study");
            Write("ta1.savevalues.txt", "{\"study-lamp\":0.0,\"gone\":5.0}");
            Write("ta1.variomators.txt", "{\"chest\":\"open\",\"gone\":\"x\"}");
            Write("ta1.multivariantSprites.txt", "{\"poster\":\"torn\"}");
            Write("ta1.notes.txt", "[\"diary\"]");
            Write("ta1.messages.txt", "[\"hello\"]");
            // The shared variomator file sets the chest back to "closed", in contrast to the
            // per-scene "open".
            Write("ta1.shared.variomators.txt", "{\"chest\":\"closed\"}");
            ChapterScene scene = null;
            ItemInput twin = null;
            string errors = Capture(true, () => scene = LoadSaved(0, s =>
            {
                // A second item with the same guid "study-lamp" and count 1 joins the same group,
                // so the key is duplicated.
                twin = ChapterScene.Child(s.Rooms[1].Items, "Twin").AddComponent<ItemInput>();
                ChapterScene.Set(twin, "item", ChapterScene.Lamp);
                ChapterScene.Set(twin, "currentCount", 1);
                twin.guid.Value = "study-lamp";
                s.Managers.GetComponent<SavesManager>().saveGroups[0].saveValues = new AbstractValue[] { s.Item, twin };
                // The chest is also in a shared group, so the shared file competes with the
                // per-scene one.
                s.Managers.GetComponent<SharedSaves>().saveGroups = new[] { Group(new AbstractValue[0], varios: new[] { _vario }) };
            }));

            Assert.Equal("Study", scene.Map.LocationName);
            // Only the first holder of the duplicated key gets the saved 0; the twin keeps its own
            // 1 and an error names the key.
            Assert.Equal(0, scene.Item.Count);
            Assert.Equal(1, twin.Count);
            Assert.Contains("Save value key is already exists: study-lamp", errors);
            // The glow is off because the activator is checked after the lamp's value was restored
            // to 0.
            Assert.False(_activator.gameObject.activeSelf);
            // "closed" wins over the per-scene "open", which shows the shared files load last.
            Assert.Equal("closed", _vario.CurrentAnimation);
            Assert.Equal("torn", _sprite.CurrentSprite);
            Assert.Equal(new[] { "diary" }, _notes.notes);
            Assert.Equal(new[] { "hello" }, scene.Context.Container.Resolve<MessagesDataBase>().Messages);
        }

        [Fact]
        public void ChapterQueriesReadTheSaves()
        {
            Load(s =>
            {
                // A menu reporting chapter 3, the value LastChapter is expected to return.
                var menu = ChapterScene.Child(s.Managers.transform, "Menu").AddComponent<MenuController>();
                menu.loaderView = ChapterScene.Child(menu.transform, "Loader");
                menu.CurrentChapter = 3;
            });
            var saves = SavesManager.Instance;

            // Only chapter 1 has save files after this load.
            Assert.True(saves.IsChapterHasSaves(1));
            Assert.False(saves.IsChapterHasSaves(2));
            Assert.Equal(3, saves.LastChapter);
            // The first read reports a first launch, and a second read no longer does.
            Assert.True(saves.IsFirstLaunch);
            Assert.False(saves.IsFirstLaunch);
        }

        [Fact]
        public void DeleteProgressRemovesTheChapterFilesOfEverySubSceneIndex()
        {
            var scene = Load();
            // Walks to the study, clicks the lamp and then the point (8.5, 0), so that ta1 files
            // exist.
            Click(HallRight);
            Click(scene.Item.transform.position);
            Click(new Vector3(8.5f, 0));
            // A file of another sub-scene index and two files of chapter 2 are added by hand.
            Write("ta1_3.variomators.txt", "{}");
            Write("ta2.inventory.txt", "{}");
            Write("ta2.shared.savevalues.txt", "{}");
            // Deleting chapter 2 removes only its "ta2" files and leaves every ta1 file.
            SavesManager.Instance.DeleteProgress(2);
            Assert.False(File.Exists(SaveFile("ta2.inventory.txt")) || File.Exists(SaveFile("ta2.shared.savevalues.txt")));
            Assert.True(File.Exists(SaveFile("ta1.inventory.txt")) && File.Exists(SaveFile("ta1.shared.savevalues.txt")));
            Assert.True(File.Exists(SaveFile("ta1.savevalues.txt")));

            // Deleting chapter 1 also removes "ta1_3", so every sub-scene index goes and the
            // folder is left empty.
            SavesManager.Instance.DeleteProgress(1);
            Assert.Empty(Directory.GetFiles(SaveFile("")));
            Assert.False(SavesManager.Instance.IsChapterHasSaves(1));

            // With no saves the scene starts over in the hall with the lamp count at 1.
            scene = Load();
            Assert.Equal("Hall", scene.Map.LocationName);
            Assert.Equal(1, scene.Item.Count);
        }

        [Theory]
        [InlineData("Study", 2, "ta1_2", false)]
        [InlineData("Study", 0, "ta1_1", true)]
        [InlineData(null, 2, "ta1_1", false)]
        public void TheSubSceneIsChosenFromTheSavedLocation(string saved, int studyIndex, string expected, bool warned)
        {
            // With null no location file exists, which is the third case.
            if (saved != null) Write("ta1.location.txt", saved);
            // Loading "ta1_2" builds a "Wing" object, so the object shows which sub-scene was
            // loaded.
            SceneManager.Register("ta1_2", () => new GameObject("Wing"));
            // With studyIndex 0 the location table is empty, so "Study" has no known index.
            string output = Capture(false, () => Load(s => s.Managers.GetComponent<ScenesManager>().locationsInfo = studyIndex == 0
                ? new ScenesManager.LocationInfo[0]
                : new[] { new ScenesManager.LocationInfo { location = "Study", sceneIndex = studyIndex } }));

            // "Study" mapped to 2 loads "ta1_2"; an unknown location warns on normal output and
            // falls back to "ta1_1", as does a missing file, but without the warning.
            Assert.True(SceneManager.GetSceneByName(expected).isLoaded);
            Assert.Equal(expected == "ta1_2", GameObject.Find("Wing") != null);
            Assert.Equal(warned, output.Contains("Last location index is unknown: Study"));
        }

        [Fact]
        public void ATeleportToARoomOfAnotherSubSceneSavesAndChangesTheSubScene()
        {
            SceneManager.Register("ta1_2", () => new GameObject("Wing"));
            var scene = Load(s =>
            {
                // A teleport door at (0, 2) that leads to "Cellar" in sub-scene 2.
                var door = RoomTests.Edges(s.Rooms[0]).AddRectangular("Door", TransitionType.Teleportation, 0, 2, 2, 2);
                RoomTests.Door(door, "Cellar").sceneId = 2;
            });
            GameObject loader = scene.Managers.GetComponent<ScenesManager>().loaderView;
            // Deleting the location file makes its rewrite visible as proof of the save.
            File.Delete(SaveFile("ta1.location.txt"));

            Input.SetMouse(scene.Camera.WorldToScreenPoint(new Vector3(0, 2)));
            Input.SetButton(0, true);
            // In the frame of the press the loader shows and the location is saved as "Hall", the
            // room being left.
            Host.Frame();
            Assert.True(loader.activeSelf);
            Assert.Equal("Hall", Read("ta1.location.txt"));
            Input.SetButton(0, false);
            // After half a second the loader is hidden, "ta1_1" is unloaded, the wing stands, and
            // the last location is the door's target.
            Host.Run(0.5f);
            Assert.False(loader.activeSelf);
            Assert.False(SceneManager.GetSceneByName("ta1_1").isLoaded);
            Assert.NotNull(GameObject.Find("Wing"));
            Assert.Equal("Cellar", SavesManager.Instance.LastLocation);
        }
    }
}
