/*
 * Drives a whole chapter scene through Load and checks movement between rooms: clicks on
 * transitions, camera slides and teleports, input blocking during moves, priority among
 * overlapping clickables, event-driven transitions and the counted background cache. The callback
 * given to Load adjusts the scene before it starts, which is how extra rooms, doors and markers
 * are added. Moves are checked by location name, camera position and which rooms are active; the
 * camera sits at z = -5 and rooms are 16 units apart on x, so Hall is at x 0 and Study at x 16.
 */
using System.Collections.Generic;
using System.IO;
using Abandoned;
using Abandoned.Controllers;
using Abandoned.Helpers;
using Abandoned.Structs;
using DG.Tweening;
using Example;
using FenleZo;
using FenleZo.Abandoned.Controllers;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RoomTests : SceneTest
    {
        /// <summary>
        /// World points: 7.5 lies near the right edge of Hall and 8.5 near the left edge of Study.
        /// </summary>
        private static readonly Vector3 HallRight = new Vector3(7.5f, 0), StudyLeft = new Vector3(8.5f, 0);

        /// <summary>
        /// Finds the Transitions component on the room's Transitions child, through which tests add
        /// shapes to that room.
        /// </summary>
        internal static Transitions Edges(Location room) => room.transform.Find("Transitions").GetComponent<Transitions>();

        /// <summary>
        /// Sets the destination field and returns the same transition so calls can be chained.
        /// </summary>
        internal static Transition Door(Transition door, string destination) => ChapterScene.Set(door, "destination", destination);

        /// <summary>A clickable that only records its clicks and never moves.</summary>
        private static Transition Marker(Transform parent, string name, Vector3 position, int priority, bool fallThrough, List<string> log)
        {
            // The circle collider gives the marker a hit area; priority orders it against other
            // clickables at the same point, and fall-through lets a click go on to lower ones.
            var marker = ChapterScene.Child(parent, name, position).AddComponent<Transition>();
            marker.gameObject.AddComponent<CircleCollider2D>();
            ChapterScene.Set(marker, "_priority", priority);
            ChapterScene.Set(marker, "_clickCanFallTrough", fallThrough);
            marker.skipInteract = true;
            marker.BeforeInteract.AddListener(() => log.Add(name));
            return marker;
        }

        protected override bool ScriptsMustNotThrow => true;

        private Vector3 CameraAt => ChapterScene.Current.Camera.transform.position;

        /// <summary>
        /// halfwayX is where the camera should be halfway: with InCubic the move to x 16 has
        /// covered 16 × 0.5³ = 2, with Linear 8.
        /// </summary>
        [Theory]
        [InlineData(0.3f, Ease.InCubic, 2f)]
        [InlineData(1f, Ease.Linear, 8f)]
        public void ClickOnTheRightEdgeSlidesToTheNeighbour(float duration, Ease ease, float halfwayX)
        {
            var scene = Load();
            var settings = scene.Context.Container.Resolve<TransitionManager.Settings>();
            settings.duration = duration;
            settings.ease = ease;

            Press(HallRight);
            // Stops 2/60 s, two frames at 60 per second, short of halfway; the 0.7 margin covers
            // that gap.
            Host.Run(duration / 2 - 2f / 60);
            Assert.InRange(CameraAt.x, halfwayX - 0.7f, halfwayX + 0.7f);
            Assert.True(scene.Rooms[1].gameObject.activeSelf);
            Assert.True(BlockInputManager.Instance.IsBlocked);
            // A press on the item during the slide is expected to be ignored while input is
            // blocked, so its count is still 1 afterwards.
            Press(scene.Item.transform.position);

            Host.Run(duration);
            Assert.Equal(new Vector3(16, 0, -5), CameraAt);
            Assert.False(scene.Rooms[0].gameObject.activeSelf);
            Assert.False(BlockInputManager.Instance.IsBlocked);
            Assert.Equal(1, scene.Item.Count);
            // The arrival is saved: the location file holds the new room's name.
            Assert.Equal("Study", File.ReadAllText(SaveFile("ta1.location.txt")));
        }

        [Fact]
        public void ARoundTripLayersTheRoomsAndRegistersTheShownRoomAgain()
        {
            var log = new List<string>();
            Transition global = null;
            // Global hangs on the map rather than a room, at (0, 3) with priority 100, and is
            // toggled off and on before the first click; after the round trip back to Hall the
            // same point no longer reaches it, so it is logged once.
            var scene = Load(s => global = Marker(s.Map.transform, "Global", new Vector3(0, 3), 100, false, log));
            global.gameObject.SetActive(false);
            global.gameObject.SetActive(true);
            Click(new Vector3(0, 3));
            Click(HallRight);
            Click(StudyLeft);
            Click(new Vector3(0, 3));

            Assert.Equal(new[] { "Global" }, log);
            // After returning, Hall sits on the Front sorting layer and Study on Default; the last
            // click shows Hall's edges still respond.
            Assert.Equal(SortingLayer.NameToID("Front"), scene.Rooms[0].Background.sortingLayerID);
            Assert.Equal(SortingLayer.NameToID("Default"), scene.Rooms[1].Background.sortingLayerID);
            Click(HallRight);
            Assert.Equal("Study", scene.Map.LocationName);
        }

        /// <summary>
        /// A click that leads nowhere (no transition, an edge without a neighbour, a None kind, a room
        /// not on this map) changes nothing, and later moves still work.
        /// </summary>
        [Theory]
        [InlineData(0f, null)]
        [InlineData(-7.5f, null)]
        [InlineData(0f, TransitionType.None)]
        [InlineData(0f, TransitionType.Teleportation)]
        public void AClickWithoutAMoveChangesNothing(float x, TransitionType? kind)
        {
            // For the kind cases a 2 by 2 door at the centre leads to Cellar, a room not on this
            // map; with a null kind the centre holds nothing and the edge at -7.5 has no
            // neighbour.
            var scene = Load(s => { if (kind != null) Door(Edges(s.Rooms[0]).AddRectangular("Door", kind.Value, 0, 0, 2, 2), "Cellar"); });
            Click(new Vector3(x, 0));
            Assert.Equal("Hall", scene.Map.LocationName);
            Assert.Equal(new Vector3(0, 0, -5), CameraAt);

            Click(HallRight);
            Assert.Equal("Study", scene.Map.LocationName);
        }

        [Theory]
        [InlineData("rect", 0f, 2f)]
        [InlineData("round", 3f, 2f)]
        [InlineData("poly", -3f, 2f)]
        [InlineData("back", 0f, -4.6f)]
        public void TeleportJumpsAfterTheAnimationDelayAndUnblocksLater(string shape, float x, float y)
        {
            var scene = Load(s =>
            {
                Transitions edges = Edges(s.Rooms[0]);
                // Each shape puts a Teleportation transition over the clicked point; the back case
                // clicks (0, -4.6), which its back edge covers.
                if (shape == "rect") edges.AddRectangular("Back", TransitionType.Teleportation, x, y, 2, 2);
                else if (shape == "round") edges.AddRound("Back", TransitionType.Teleportation, x, y, 1);
                else if (shape == "poly") edges.AddPoly("Back", TransitionType.Teleportation, x, y);
                else edges.AddBack();
                Door(edges.transform.Find("Back").GetComponent<Transition>(), "Study");
            });
            var sounds = scene.Managers.transform.Find("Sounds").GetComponent<AudioSource>();

            // The jump falls between 0.4 and 0.6 s: the target room is active early while the
            // camera waits, then the old room is turned off, and input stays blocked for up to
            // another 0.5 s.
            Press(new Vector3(x, y));
            Host.Run(0.4f);
            Assert.Equal(new Vector3(0, 0, -5), CameraAt);
            Assert.True(scene.Rooms[1].gameObject.activeSelf);
            Host.Run(0.2f);
            Assert.Equal(new Vector3(16, 0, -5), CameraAt);
            Assert.False(scene.Rooms[0].gameObject.activeSelf);
            Assert.True(BlockInputManager.Instance.IsBlocked);
            Host.Run(0.5f);
            Assert.False(BlockInputManager.Instance.IsBlocked);
            // Only the back edge plays the Teleportation sound.
            Assert.Equal(shape == "back", sounds.PlayedOneShots.Exists(c => c.name == "Teleportation"));
        }

        [Fact]
        public void ARoomWithAnActiveInstantTransitionIsPassedThrough()
        {
            var scene = Load(s =>
            {
                // Attic is placed at grid index 3, 48 units along x; an Instant transition in
                // Study leads there, so arriving in Study carries straight on to Attic within the
                // same click.
                ChapterScene.Room(s.Map.Root, "Attic", 3, "attic");
                Edges(s.Rooms[1]).AddRound("Skip", TransitionType.Instant, 0, 3, 1);
                Door(Edges(s.Rooms[1]).transform.Find("Skip").GetComponent<Transition>(), "Attic");
            });
            Click(HallRight);

            Assert.Equal("Attic", scene.Map.LocationName);
            Assert.Equal(new Vector3(48, 0, -5), CameraAt);
            Assert.False(scene.Rooms[1].gameObject.activeSelf);
            // Only the final room is saved.
            Assert.Equal("Attic", File.ReadAllText(SaveFile("ta1.location.txt")));
        }

        [Fact]
        public void EdgesFromTheMapListLeadUpAndDown()
        {
            Location attic = null;
            var scene = Load(s =>
            {
                // The map's list adds Top and Bottom edges; Attic sits one grid row up at y 10,
                // and Hall's edges are rebuilt so it gets a Top edge too.
                ChapterScene.Set(s.Map, "transitions", new[] { TransitionType.Top, TransitionType.Bottom });
                attic = ChapterScene.Room(s.Map.Root, "Attic", 0, "attic");
                attic.coordinate = new Coordinate(0, 1);
                attic.transform.localPosition = new Vector3(0, 10);
                Edges(s.Rooms[0]).Initialize(s.Rooms[0].transform);
            });
            // Attic's transitions come out in the list's order.
            Assert.Equal(new[] { TransitionType.Top, TransitionType.Bottom }, System.Array.ConvertAll(attic.AllTransitions, t => t.Kind));

            // (0, 4.6) is Hall's top edge, and (0, 5.4), 4.6 below Attic's centre at y 10, is
            // Attic's bottom edge.
            Click(new Vector3(0, 4.6f));
            Assert.Equal("Attic", scene.Map.LocationName);
            Assert.Equal(new Vector3(0, 10, -5), CameraAt);
            Click(new Vector3(0, 5.4f));
            Assert.Equal("Hall", scene.Map.LocationName);
        }

        [Fact]
        public void TranslateByTypeMovesOnTheGridUnlessBusyOrWithoutNeighbour()
        {
            var scene = Load();
            var manager = scene.Context.Container.Resolve<TransitionManager>();

            // Translate returns false with no neighbour to the left, true when a move starts, and
            // false while that move is running.
            Assert.False(manager.Translate(TransitionType.Left));
            Assert.True(manager.Translate(TransitionType.Right));
            Assert.False(manager.Translate(TransitionType.Right));
            Host.Run(0.5f);
            Assert.Equal("Study", manager.LocationName);
            Assert.Equal(new Vector3(16, 0, -5), CameraAt);
        }

        [Fact]
        public void TranslationMovesOnTheGridAndTeleportsFromTheCurrentRoomOnly()
        {
            Translation translation = null;
            var scene = Load(s => translation = s.Map.gameObject.AddComponent<Translation>());
            Transition studyLeft = scene.Rooms[1].AllTransitions[0];
            // Instant puts the view in Hall at once, before any move.
            translation.Instant(scene.Rooms[0]);

            // A transition from another room, kind None, a direction with no neighbour and a
            // teleport to a room not on the map are all expected to leave Hall in place; only the
            // final Right call moves to Study.
            translation.To(studyLeft, null, TransitionType.Left);
            Transition hallRight = scene.Rooms[0].GetTransition(TransitionType.Right);
            translation.To(hallRight, null, TransitionType.None);
            translation.To(hallRight, null, TransitionType.Left);
            translation.To(hallRight, "Cellar", TransitionType.Teleportation);
            translation.To(hallRight, null, TransitionType.Right);
            Host.Run(0.5f);
            Assert.Equal(new Vector3(16, 0, -5), CameraAt);
            Assert.False(scene.Rooms[0].gameObject.activeSelf);

            // From Study, a teleport back to Hall holds the camera at 16 for 0.4 s and lands by
            // 0.6 s.
            translation.To(studyLeft, "Hall", TransitionType.Teleportation);
            Host.Run(0.4f);
            Assert.Equal(16, CameraAt.x);
            Host.Run(0.2f);
            Assert.Equal(new Vector3(0, 0, -5), CameraAt);
            Assert.False(scene.Rooms[1].gameObject.activeSelf);
        }

        /// <summary>
        /// Low, High and Middle overlap at (0, 2) with priorities 100, high and 200; higher
        /// priority is tried first and a click stops at the first marker that does not fall
        /// through. At 300 with fall-through all three are hit, without it only High; at 50 High
        /// drops below Low, which stops the click.
        /// </summary>
        [Theory]
        [InlineData(300, true, "High,Middle,Low")]
        [InlineData(300, false, "High")]
        [InlineData(50, true, "Middle,Low")]
        public void OverlappingClickablesAreTriedByPriority(int high, bool highFallsThrough, string expected)
        {
            var log = new List<string>();
            Load(s =>
            {
                Transform hall = s.Rooms[0].transform;
                Marker(hall, "Low", new Vector3(0, 2), 100, false, log);
                Marker(hall, "High", new Vector3(0, 2), high, highFallsThrough, log);
                Marker(hall, "Middle", new Vector3(0, 2), 200, true, log);
            });
            Click(new Vector3(0, 2));
            Assert.Equal(expected, string.Join(",", log));
        }

        [Theory]
        [InlineData("block")]
        [InlineData("tutorial")]
        public void ClicksAreIgnoredWhileBlockedOrDuringTheTutorial(string guard)
        {
            var scene = Load();
            // Either a named input block or the Ta3 tutorial flag swallows the click; both are
            // cleared afterwards, so the next click moves.
            if (guard == "block") BlockInputManager.Instance.AddBlock("test");
            else GlobalContext.Instance.isTutorTa3Active = true;

            Click(HallRight);
            Assert.Equal("Hall", scene.Map.LocationName);
            BlockInputManager.Instance.RemoveBlock("test");
            GlobalContext.Instance.isTutorTa3Active = false;
            Click(HallRight);
            Assert.Equal("Study", scene.Map.LocationName);
        }

        /// <summary>
        /// skipInteract on Hall's right edge stops the move to Study; a DlcContentChecker on that
        /// edge lets it go through.
        /// </summary>
        [Theory]
        [InlineData(false, "Hall")]
        [InlineData(true, "Study")]
        public void SkipInteractStopsTheMoveUnlessTheContentCheckerClearsIt(bool checker, string expected)
        {
            var scene = Load(s =>
            {
                Transition right = s.Rooms[0].transform.Find("Transitions/Right").GetComponent<Transition>();
                right.skipInteract = true;
                if (checker) right.gameObject.AddComponent<DlcContentChecker>();
            });
            Click(HallRight);
            Assert.Equal(expected, scene.Map.LocationName);
        }

        /// <summary>
        /// The event transition watches the lever and fires the Door teleport delay seconds after
        /// the lever's Value becomes 1; the location reads Study 0.2 s after that, unless a swipe
        /// is in progress.
        /// </summary>
        [Theory]
        [InlineData(0f, false, "Study")]
        [InlineData(0.5f, false, "Study")]
        [InlineData(0f, true, "Hall")]
        public void EventTransitionMovesDelaySecondsAfterItsConditionTurns(float delay, bool swiping, string expected)
        {
            EventTransition onEvent = null;
            Transition lever = null;
            var scene = Load(s =>
            {
                Transitions edges = Edges(s.Rooms[0]);
                Door(edges.AddRectangular("Door", TransitionType.Teleportation, 0, 3, 1, 1), "Study");
                lever = edges.AddRectangular("Lever", TransitionType.None, -3, 3, 1, 1);
                onEvent = ChapterScene.Child(s.Rooms[0].transform, "Event").AddComponent<EventTransition>();
                onEvent.transition = edges.transform.Find("Door").GetComponent<Transition>();
                onEvent.condition = lever;
                onEvent.delay = delay;
            });
            if (swiping)
            {
                // Holding the button and dragging 140 pixels right over two frames leaves a swipe
                // in progress when the lever flips.
                Input.SetMouse(new Vector2(960, 540));
                Input.SetButton(0, true);
                Host.Frame();
                Input.SetMouse(new Vector2(1100, 540));
                Host.Frame();
            }

            lever.Value = 1;
            Host.Run(delay * 0.8f);
            Assert.Equal("Hall", scene.Map.LocationName);
            Host.Run(0.2f);
            Assert.Equal(expected, scene.Map.LocationName);
            // The event transition's own Value reaches 1 even when the swipe keeps the location in
            // Hall.
            Assert.Equal(1, onEvent.Value);
        }

        [Fact]
        public void BackgroundsAreCountedAndLoadedAgainAfterTheLastUnload()
        {
            Load();
            // A fresh name keeps this cache entry apart from any other.
            string name = System.Guid.NewGuid().ToString("N");
            Sprite first = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero), second = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            Resources.Register("Data/ta1/Backgrounds/" + name, first);
            // Loads are counted: after two loads and one unload the count is still 1, so the
            // cached first sprite comes back; only once the count reaches 0 does a load read the
            // resource again and return second.
            Assert.Same(first, Location.Backgrounds.Load(name));
            Resources.Register("Data/ta1/Backgrounds/" + name, second);
            Assert.Same(first, Location.Backgrounds.Load(name));

            Location.Backgrounds.Unload(name);
            Assert.Same(first, Location.Backgrounds.Load(name));
            Location.Backgrounds.Unload(name);
            Location.Backgrounds.Unload(name);
            Assert.Same(second, Location.Backgrounds.Load(name));
            // A name with nothing registered loads as null.
            Assert.Null(Location.Backgrounds.Load(name + "-missing"));
        }
    }
}
