/*
 * Scene-backed tests for shared helpers: GestureDisabler muting swipes, EventLauncher's enable
 * event, D's rich-text builder, the DoGradient sprite tween and the Helpers lookup-or-create
 * methods. Input is simulated by setting the mouse state and advancing the host frame by frame.
 * The private Swipes helper reduces a press, drag and release to one read of GestureManager.
 */
using Example;
using FenleZo.Abandoned.Controllers;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using Utils;
using Xunit;

namespace Tests
{
    public class HelperTests : SceneTest
    {
        [Fact]
        public void GestureDisablerTurnsSwipesOffWhileEnabled()
        {
            GameObject popup = null;
            // A "Popup" object under the managers gets the disabler during Load, so swipes are
            // muted from the first frame. Deactivating that object is what should let swipes
            // through again.
            Load(scene =>
            {
                popup = ChapterScene.Child(scene.Managers.transform, "Popup");
                popup.AddComponent<GestureDisabler>();
            });
            Assert.False(Swipes());

            popup.SetActive(false);

            Assert.True(Swipes());
        }

        [Fact]
        public void EventLauncherFiresOnTheFirstStartAndOnEachLaterEnable()
        {
            var holder = new GameObject("Launcher");
            int fired = 0;
            holder.AddComponent<EventLauncher>().OnEnableEvent.AddListener(() => fired++);
            // Two frames let Start run once. Each of the two later re-enables adds one, for the
            // expected total of 3.
            Host.Frames(2);
            Assert.Equal(1, fired);

            holder.SetActive(false);
            holder.SetActive(true);
            holder.SetActive(false);
            holder.SetActive(true);

            Assert.Equal(3, fired);
        }

        /// <summary>
        /// Row one has two brace pairs and two values after the format, so it is formatted. Row two
        /// has no format string, so each value is written with a space after it, which gives the
        /// trailing space. Row three has no braces and no further values, which also counts as a
        /// match, so it comes back unchanged.
        /// </summary>
        [Theory]
        [InlineData("5 hp 3", "{0} hp {1}", 5, 3)]
        [InlineData("7 x ", 7, "x")]
        [InlineData("plain", "plain")]
        public void DFormatsWhenTheBracePairsMatchTheArgumentsElseJoinsThem(string expected, params object[] arguments)
        {
            Assert.Equal(expected, D.Pretty(arguments).ToString());
        }

        [Fact]
        public void DStylesWrapTheWholeText()
        {
            // Each style wraps everything built so far, so Bold, called first, ends up innermost
            // and Color, called last, outermost.
            Assert.Equal("<color=#ff0><size=20><i><b>x</b></i></size></color>", D.Pretty("x").Bold.Italic.Size("20").Color("#ff0").ToString());
            Assert.Equal("<color=red>x</color><color=yellow>x</color><color=blue>x</color><color=green>x</color>",
                D.Pretty("x").Red.ToString() + D.Pretty("x").Yellow.ToString() + D.Pretty("x").Blue.ToString() + D.Pretty("x").Green.ToString());
        }

        [Fact]
        public void DoGradientTweensASpriteThroughTheGradient()
        {
            var gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.blue, 1) }, new[] { new GradientAlphaKey(1, 0) });
            var sprite = new GameObject("Light").AddComponent<SpriteRenderer>();

            sprite.DoGradient(gradient, 2f);
            Host.Run(1f);
            Color halfway = sprite.color;
            Host.Run(1.1f);

            // Between red (1,0,0) and blue (0,0,1), the red and blue channels share the full
            // amount. So r lies strictly inside the range, and r + b is 1 to three decimals. The
            // extra 0.1 s past the 2 s duration must land exactly on blue.
            Assert.InRange(halfway.r, 0.01f, 0.99f);
            Assert.Equal(1f, halfway.r + halfway.b, 3);
            Assert.Equal(Color.blue, sprite.color);
        }

        [Fact]
        public void InstantiateIfNotExistsReturnsAnActiveOneAnywhereElseMakesOneUnderTheRoot()
        {
            Transform root = new GameObject("Root").transform;
            ScriptProbe made = Utils.Helpers.InstantiateIfNotExists<ScriptProbe>(root);
            Assert.Same(root, made.transform.parent);
            // The second call finds the existing active probe even though it is given a different
            // parent.
            Assert.Same(made, Utils.Helpers.InstantiateIfNotExists<ScriptProbe>(new GameObject("Elsewhere").transform));

            // Only an active instance counts as existing, so after deactivation a second probe is
            // made under the root, leaving two children.
            made.gameObject.SetActive(false);

            Assert.NotSame(made, Utils.Helpers.InstantiateIfNotExists<ScriptProbe>(root));
            Assert.Equal(2, root.childCount);
        }

        [Fact]
        public void GetOrAddComponentToFindsOrMakesTheRootAndTheComponent()
        {
            // Given a name, the call creates or finds a root object with that name, and a repeat
            // call returns the same component.
            ScriptProbe byName = Utils.Helpers.GetOrAddComponentTo<ScriptProbe>("Services");
            Assert.Equal("Services", byName.name);
            Assert.Same(byName, Utils.Helpers.GetOrAddComponentTo<ScriptProbe>("Services"));

            var holder = new GameObject("Holder");
            ScriptProbe added = Utils.Helpers.GetOrAddComponentTo<ScriptProbe>(holder);
            Assert.Same(added, Utils.Helpers.GetOrAddComponentTo<ScriptProbe>(holder.transform));
            Assert.Single(holder.GetComponents<ScriptProbe>());
        }

        /// <summary>Presses, drags 200 px and releases the mouse; true when a swipe was seen while held.</summary>
        private static bool Swipes()
        {
            // The mouse is pressed, dragged 200 px along x, and the swipe state is read while the
            // button is still held. The release afterwards lets the next call start fresh.
            Input.SetMouse(new Vector3(500, 500));
            Input.SetButton(0, true);
            Host.Frame();
            Input.SetMouse(new Vector3(700, 500));
            Host.Frame();
            bool swiping = GestureManager.Instance.IsSwiping;
            Input.SetButton(0, false);
            Host.Frame();
            return swiping;
        }
    }
}
