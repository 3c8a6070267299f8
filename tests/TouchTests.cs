/*
 * These tests drive TouchArea and UITouchArea through pointer presses, moves and touch counts, and
 * compare the events each area raises. Area builds the area inactive, sets sendDelta and all four
 * callbacks by reflection so that each writes a short entry to log, then enables it. A last test
 * checks when GameCollisionLayer reports the pointer over it.
 */
using System;
using System.Collections.Generic;
using Abandoned.Ui;
using Example;
using UnityEngine;
using Ui;
using Xunit;

namespace Tests
{
    public class TouchTests : GraphTest
    {
        /// <summary>
        /// Entries are the event's first letter and the point, such as "P1000,500".
        /// </summary>
        private readonly List<string> log = new List<string>();

        /// <summary>
        /// A touch area of that type: a UI rect round the screen centre that gets the pointer's down and up, or with a
        /// region, a box at the world origin under a full-screen UI object of that name.
        /// </summary>
        private Component Area(Type type, bool sendDelta = true, string region = null)
        {
            MainCamera();
            // With a region, a full-screen UI object of that name sits at the screen centre (960,
            // 540) over the world box.
            if (region != null) Ui(region, 960, 540, 1920, 1080);
            GameObject go = region != null ? new GameObject("Area") : Ui("Area", 960, 540, 400, 400);
            go.SetActive(false);
            // The region's area is a 2 by 2 box at the world origin, which the pointer reaches
            // through the screen-wide object.
            if (region != null) go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
            Component area = go.AddComponent(type);
            ChapterScene.Set(area, "sendDelta", sendDelta);
            foreach (string name in new[] { "Press", "Drag", "Release", "Click" })
            {
                // foreach gives each lambda its own name; invariant formatting keeps the decimal
                // point fixed.
                ChapterScene.Set(area, "on" + name, (Action<Vector2>)(p => log.Add(FormattableString.Invariant($"{name[0]}{p.x:0.##},{p.y:0.##}"))));
            }
            go.SetActive(true);
            return area;
        }

        [Theory]
        [InlineData(typeof(TouchArea), true, "P1000,500|D20,0|D10,10|R1000,500")]
        [InlineData(typeof(UITouchArea), true, "P1000,500|D20,0|D10,10|R1000,500")]
        [InlineData(typeof(TouchArea), false, "P40,-40|D60,-40|D70,-30|R1000,500")]
        public void MovingPastTheDragDistanceDragsInsteadOfClicking(Type type, bool sendDelta, string expected)
        {
            Area(type, sendDelta);
            // A move of 5 px stays a press, 20 px starts a drag, and a drag never ends in a click.
            Press(1000, 500);
            MoveTo(1005, 500);
            MoveTo(1020, 500);
            MoveTo(1030, 510);
            // With sendDelta the drags report the change since the last point, (20, 0) and then
            // (10, 10). Without it, points are relative to the centre (960, 540): 1000 − 960 = 40
            // and 500 − 540 = −40. Release always reports screen points.
            Release();
            Assert.Equal(expected.Split('|'), log);
        }

        [Theory]
        [InlineData(typeof(TouchArea), null, 1000f, "P1000,540|R1000,540|C1000,540")]
        [InlineData(typeof(UITouchArea), null, 1000f, "P1000,540|R1000,540|C1000,540")]
        [InlineData(typeof(TouchArea), "Touch", 1060f, "P0.93,0|R0.93,0|C0.93,0")]
        [InlineData(typeof(UITouchArea), "Touch", 1060f, "P0.93,0|R0.93,0|C0.93,0")]
        [InlineData(typeof(TouchArea), "Panel", 1060f, "R0,0")]
        [InlineData(typeof(UITouchArea), "Touch", 1900f, "R0,0")]
        [InlineData(typeof(TouchArea), null, 1000f, "P40,0|R1000,540|C1000,540", false)]
        [InlineData(typeof(UITouchArea), null, 1000f, "P40,0|R1000,540|C1000,540", false)]
        public void PressAndReleaseClickOnTheAreaOrOnItsRegionSeenThroughTheTouchLayer(Type type, string layer, float x, string expected, bool sendDelta = true)
        {
            Area(type, sendDelta, layer);
            // Without a region, press and release on the rect give a click at the screen point.
            Press(x, 540);
            // A press through "Touch" at 1060 hits the box and reports world points. Through
            // "Panel", or at 1900 outside the box, only a release at (0, 0) comes.
            Release();
            Assert.Equal(expected.Split('|'), log);
        }

        [Theory]
        [InlineData(typeof(TouchArea))]
        [InlineData(typeof(UITouchArea))]
        public void ASecondFingerSuppressesTheGestureUntilEveryFingerLifts(Type type)
        {
            Area(type);
            // Once a second finger lands, moves raise nothing, even after one finger remains.
            Input.SetTouchCount(1);
            Press(1000, 500);
            Input.SetTouchCount(2);
            MoveTo(1030, 500);
            Input.SetTouchCount(1);
            MoveTo(1060, 500);
            Input.SetTouchCount(0);
            // The release is still reported, at the press point.
            Release();
            Assert.Equal(new[] { "P1000,500", "R1000,500" }, log);
        }

        [Fact]
        public void ResetDraggingStopsTheDragUntilTheNextPress()
        {
            var area = (UITouchArea)Area(typeof(UITouchArea));
            Press(1000, 500);
            MoveTo(1020, 500);
            // Ends the drag, so the move to 1040 raises nothing while the release is still logged.
            area.ResetDragging();
            MoveTo(1040, 500);
            Release();
            Assert.Equal(new[] { "P1000,500", "D20,0", "R1000,500" }, log);
        }

        [Theory]
        [InlineData(300f, true)]
        [InlineData(1000f, false)]
        public void GameCollisionLayerIsOverOnlyWhereNoOtherUiCoversIt(float x, bool over)
        {
            Transform screen = new GameObject("UI").transform;
            // A button covering x from 900 to 1100 lies over the full-screen layer.
            Ui("Button", 1000, 540, 200, 200, screen);
            var layer = Make<GameCollisionLayer>(Ui("Layer", 960, 540, 1920, 1080, screen));
            Input.SetMouse(new Vector3(x, 540));
            // At x = 300 only the layer is under the mouse, so it is over and gives the mouse
            // point; at 1000 the button covers it, and the point is zero.
            Assert.Equal(over, layer.IsOver());
            Assert.Equal(over ? new Vector2(x, 540) : Vector2.zero, layer.GetMousePosition());
        }
    }
}
