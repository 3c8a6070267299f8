/*
 * Tests what chapter start does: which room it shows, where it puts the camera, the location it
 * writes to ta1.location.txt, the music it loads, and how a room's hideInventory, doNotSave and
 * noMusic flags change these.
 */
using System.IO;
using Abandoned.Audio;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ChapterStartTests : SceneTest
    {
        [Fact]
        public void StartShowsTheBeginRoomWithTheCameraOnIt()
        {
            var scene = Load();

            Assert.Equal("Hall", scene.Map.LocationName);
            Assert.True(scene.Rooms[0].gameObject.activeSelf);
            Assert.False(scene.Rooms[1].gameObject.activeSelf);
            // The camera sits 5 units in front of the shown room, and the hall is at the origin.
            Assert.Equal(new Vector3(0, 0, -5), scene.Camera.transform.position);
            // Start saves the shown room's name at once, before any move.
            Assert.Equal("Hall", File.ReadAllText(SaveFile("ta1.location.txt")));
        }

        [Theory]
        [InlineData("Study", 1)]
        [InlineData("", 0)]
        public void StartShowsTheSavedRoomOrElseBegin(string saved, int shown)
        {
            // SaveFile with an empty name is the save folder, which must exist before the file is
            // written.
            Directory.CreateDirectory(SaveFile(""));
            File.WriteAllText(SaveFile("ta1.location.txt"), saved);
            AudioClip music = ChapterScene.Clip("music");
            // Only the shown room's track is registered, so Assert.Same below proves that room's
            // music was loaded; an empty saved name falls back to the hall, index 0.
            Resources.Register(shown == 1 ? "Music/study" : "Music/hall", music);

            var scene = Load();
            Assert.Equal(scene.Rooms[shown].name, scene.Map.LocationName);
            Assert.False(scene.Rooms[1 - shown].gameObject.activeSelf);
            Assert.Equal(scene.Rooms[shown].transform.position + new Vector3(0, 0, -5), scene.Camera.transform.position);
            Assert.Same(music, scene.Managers.transform.Find("Music").GetComponent<AudioSource>().clip);
            Assert.True(scene.Inventory.transform.Find("Items").gameObject.activeSelf);
        }

        [Theory]
        [InlineData(true, false, false)]
        [InlineData(false, true, true)]
        public void StartFollowsTheRoomsFlags(bool hideInventory, bool doNotSave, bool noMusic)
        {
            var scene = Load(s =>
            {
                // Set in the setup callback, before the scene starts, so start already reads them.
                s.Rooms[0].hideInventory = hideInventory;
                s.Rooms[0].doNotSave = doNotSave;
                s.Rooms[0].noMusic = noMusic;
            });

            // hideInventory hides Items, doNotSave stops the location file being written, and
            // noMusic leaves the music muted.
            Assert.Equal(!hideInventory, scene.Inventory.transform.Find("Items").gameObject.activeSelf);
            Assert.Equal(!doNotSave, File.Exists(SaveFile("ta1.location.txt")));
            Assert.Equal(noMusic, AudioManager.Instance.IsMusicMuted);
        }
    }
}
