/*
 * Tests the cursors: a UI image cursor that follows the mouse and swaps sprites by the tag under
 * it or the tag a source sets, with pressed sprites, source locks and CursorLock, and a world
 * sprite cursor. The constructor builds the canvas and cursor for every test. Named gives each
 * public Sprite field a sprite named after the field, so Shown tells which field is displayed.
 */
using System.Linq;
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Source = FenleZo.SpriteCursorUI.CursorSource;

namespace Tests
{
    public class CursorTests : SceneTest
    {
        private readonly SpriteCursorUI _cursor;

        /// <summary>A canvas over the screen with the UI cursor; each sprite is named as its field.</summary>
        public CursorTests()
        {
            // The image starts on the arrow; with raycasts off, the cursor does not cover the
            // element under the mouse.
            var image = UiKit.Ui<Image>(UiKit.Ui<Canvas>(null, "Canvas", UiKit.Centre, UiKit.Full).transform, "Cursor", UiKit.Centre, new Vector2(64, 64));
            image.raycastTarget = false;
            _cursor = Named(image.gameObject.AddComponent<SpriteCursorUI>());
            image.sprite = _cursor.cursorArrow;
            // The cursor reads input blocks from the BlockInputManager, as the last step of the
            // first test checks.
            new GameObject("Managers").AddComponent<BlockInputManager>();
        }

        private static T Named<T>(T target)
        {
            // Only public fields typed Sprite are filled, and each gets its own 8×8 sprite.
            foreach (var field in typeof(T).GetFields().Where(f => f.FieldType == typeof(Sprite)))
            {
                var sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
                sprite.name = field.Name;
                field.SetValue(target, sprite);
            }
            return target;
        }

        /// <summary>
        /// The cursor's choice shows in overrideSprite, which this reads.
        /// </summary>
        private string Shown => _cursor.GetComponent<Image>().overrideSprite.name;

        [Fact]
        public void TheUiCursorFollowsTheMouseAndShowsTheTagOfTheElementUnderIt()
        {
            var door = UiKit.Ui<Image>(_cursor.transform.parent, "Door", new Vector2(1500, 500), new Vector2(200, 200));
            door.gameObject.tag = "cursorDoor";
            door.gameObject.AddComponent<CursorHandlerUI>();
            Input.SetMouse(new Vector3(100, 200));
            Host.Frame();
            // The cursor is placed relative to the screen centre: (100 − 960, 200 − 540) = (−860,
            // −340). The system cursor is hidden.
            Assert.Equal(new Vector2(-860, -340), ((RectTransform)_cursor.transform).anchoredPosition);
            Assert.Equal((false, "cursorArrow"), (Cursor.visible, Shown));

            Input.SetMouse(new Vector3(1500, 500));
            Host.Frame();
            // Over the element tagged cursorDoor that carries a CursorHandlerUI, the cursor shows
            // that tag's sprite; back on empty screen it shows the arrow.
            Assert.Equal("cursorDoor", Shown);
            Input.SetMouse(new Vector3(100, 200));
            Host.Frame();
            Assert.Equal("cursorArrow", Shown);

            BlockInputManager.Instance.AddBlock("test");
            Host.Frame();
            // An input block hides the cursor image.
            Assert.False(_cursor.GetComponent<Image>().enabled);
        }

        [Theory]
        [InlineData("cursorLeft", "cursorLeft")]
        [InlineData("cursorMove", "cursorArrow")]
        public void EachTagHasItsHoverAndPressedSpriteAndOthersTheArrow(string tag, string sprite)
        {
            _cursor.SetCursor(Source.Sprite, tag);
            // A tag with no sprite on this cursor, such as cursorMove, shows the arrow.
            Assert.Equal(sprite, Shown);
            _cursor.SetPressed();
            Assert.Equal(sprite + "Pressed", Shown);
            _cursor.SetCursor(Source.Sprite, "cursorBack");
            _cursor.UnsetCursor(Source.Sprite);
            // While the cursor is pressed, setting and unsetting a tag leaves the sprite
            // unchanged; on release the arrow shows, because the tag was unset.
            Assert.Equal(sprite + "Pressed", Shown);
            _cursor.SetUnpressed();
            Assert.Equal("cursorArrow", Shown);
        }

        [Fact]
        public void TheUiSourceOrALockedSourceKeepsTheCursor()
        {
            _cursor.SetCursor(Source.UI, "cursorDoor");
            _cursor.SetCursor(Source.Sprite, "cursorBack");
            _cursor.UnsetCursor(Source.Sprite);
            // The UI source's tag outlasts a set and unset from the Sprite source.
            Assert.Equal("cursorDoor", Shown);
            _cursor.UnsetCursor(Source.UI);

            _cursor.LockSource(Source.Sprite);
            _cursor.SetCursor(Source.UI, "cursorDoor");
            _cursor.UnsetCursor(Source.Sprite);
            _cursor.SetCursor(Source.UI, "cursorDoor");
            // With Sprite locked, UI requests are ignored, even after Sprite unsets; unlocking
            // lets them through again.
            Assert.Equal("cursorArrow", Shown);
            _cursor.UnlockSource();
            _cursor.SetCursor(Source.UI, "cursorDoor");
            Assert.Equal("cursorDoor", Shown);
        }

        [Fact]
        public void AnEnabledCursorLockPinsItsTag()
        {
            var cursorLock = new GameObject("Lock").AddComponent<CursorLock>();
            // Disabled while the tag is set, so that enabling it pins cursorUp.
            cursorLock.enabled = false;
            cursorLock.cursorTag = "cursorUp";
            cursorLock.enabled = true;
            Host.Frame();
            _cursor.SetPressed();
            Assert.Equal("cursorUpPressed", Shown);
            _cursor.SetUnpressed();
            _cursor.SetCursor(Source.UI, "cursorDoor");
            _cursor.UnsetCursor(Source.UI);
            // The pinned tag holds, pressed too, and returns after another source's set and unset;
            // disabling the lock frees the cursor.
            Assert.Equal("cursorUp", Shown);

            cursorLock.enabled = false;
            _cursor.SetCursor(Source.UI, "cursorDoor");
            Assert.Equal("cursorDoor", Shown);
        }

        [Fact]
        public void TheSpriteCursorFollowsTheMouseOnThePlaneAndShowsItsTag()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 0, -5);
            // Tagged MainCamera so the sprite cursor can find it; it sits 5 units in front of the
            // z 0 plane.
            camera.AddComponent<Camera>();
            var cursor = Named(new GameObject("SpriteCursor").AddComponent<SpriteRenderer>().gameObject.AddComponent<SpriteCursor>());
            Input.SetMouse(new Vector3(1440, 810));
            Host.Frame();
            // (1440, 810) is half-way from the centre to the right and top edges. At z 0 that is
            // 2.5 up and 16/9 × 2.5 across, which is a 5-unit half-height at 16:9.
            Assert.Equal(new Vector3(16 / 9f * 2.5f, 2.5f, 0), cursor.transform.position);

            SpriteRenderer renderer = cursor.GetComponent<SpriteRenderer>();
            cursor.SetCursor("cursorMove");
            Assert.Equal("cursorMove", renderer.sprite.name);
            cursor.SetCursor("cursorLeft");
            // Here cursorMove has a sprite and cursorLeft falls back to the arrow.
            Assert.Equal("cursorArrow", renderer.sprite.name);
        }
    }
}
