using System.IO;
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
            Assert.Equal(new Vector3(0, 0, -5), scene.Camera.transform.position);
            Assert.Equal("Hall", File.ReadAllText(SaveFile("ta1.location.txt")));
        }
    }
}
