/*
 * Supplies a GraphTest base that builds components on inactive objects with their fields already
 * set, plus helpers for UI rects, a main camera and simulated pointer presses, moves and releases.
 * ValueGraphTests then checks the value nodes one by one: what they read from their inputs, what a
 * write sends back upstream, and whether they step per frame or per read. The expected numbers in
 * each case are traced from the fields, inputs and frame times the test sets. Tests that need the
 * pointer combine Ui, MainCamera, Press, MoveTo and Release, with each pointer step taking one
 * Host frame.
 */
using System;
using Example;
using Hundred.Dooo;
using Hundred.Elbenia;
using static Hundred.Elbenia.GeneratorValue;
using Hundred.Ui;
using Hundred.Visual;
using UnityEngine;
using UnityEngine.UI;
using Ui;
using Xunit;

namespace Tests
{
    /// <summary>Components on plain objects, their fields set before they wake; the pointer.</summary>
    public abstract class GraphTest : SceneTest
    {
        /// <summary>
        /// The object is named after the type, so a VariableValue made here is found by the path
        /// "Graph/VariableValue" once it is parented under "Graph".
        /// </summary>
        protected static T Make<T>(params (string, object)[] fields) where T : Component => Make<T>(new GameObject(typeof(T).Name), fields);

        protected static T Make<T>(GameObject go, params (string, object)[] fields) where T : Component
        {
            // Adding the component to an inactive object holds back Unity's Awake and OnEnable
            // until reactivation, so they run after every listed field has been set.
            go.SetActive(false);
            T component = go.AddComponent<T>();
            foreach ((string field, object value) in fields) ChapterScene.Set(component, field, value);
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// Clamping is off so tests can hold inputs outside 0..1, such as 1.5 and -0.3.
        /// </summary>
        protected static VariableValue Var(float value) => Make<VariableValue>(("value", value), ("clamp", false));

        /// <summary>A UI object with an image that catches the pointer, its rect in screen pixels.</summary>
        protected static GameObject Ui(string name, float x, float y, float width, float height, Transform parent = null)
        {
            var go = new GameObject(name);
            // Passing false keeps the object's local values instead of adjusting them to hold its
            // world pose under the new parent.
            go.transform.SetParent(parent, false);
            var rect = go.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(width, height);
            rect.position = new Vector3(x, y);
            go.AddComponent<Image>();
            return go;
        }

        /// <summary>The main camera looking at the world origin: the screen centre (960, 540) is (0, 0).</summary>
        protected static void MainCamera()
        {
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            // From z = -10 the camera looks along +z towards objects placed at z = 0.
            go.transform.position = new Vector3(0, 0, -10);
            go.AddComponent<Camera>();
        }

        protected static void MoveTo(float x, float y)
        {
            // The following frame lets components see the new pointer position.
            Input.SetMouse(new Vector3(x, y));
            Host.Frame();
        }

        protected static void Press(float x, float y)
        {
            // The button goes down before the move, so the press is first seen at the new position
            // in the same frame.
            Input.SetButton(0, true);
            MoveTo(x, y);
        }

        protected static void Release()
        {
            Input.SetButton(0, false);
            Host.Frame();
        }

        /// <summary>
        /// The tolerance applies on both sides of the expected value, 1e-4 unless a caller passes
        /// another.
        /// </summary>
        protected static void Near(float expected, float actual, float tolerance = 1e-4f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);
    }

    public class ValueGraphTests : GraphTest
    {
        [Fact]
        public void AGeneratedValueFlowsThroughTheGraphAndTurnsAnObject()
        {
            // With a 2 s period, four 0.25 s frames take the generator to 0.5, and the product
            // with 0.5 gives the 0.25 that both shown and follower read.
            var generator = Make<GeneratorValue>(("kind", GeneratorKind.Increasing), ("period", 2f));
            var product = Make<MultipleValue>(("A", generator), ("B", Var(0.5f)));
            VariableValue shown = Var(0f), follower = Make<VariableValue>(("input", product));
            // Parenting under "Graph" lets NameValue find shown by its path.
            shown.transform.SetParent(new GameObject("Graph").transform);
            Make<ValueInput>(("input", product), ("output", shown));
            // A ValueInput with no output must run without errors; the final assertion checks that
            // no exception was recorded.
            Make<ValueInput>(("input", product));
            var named = Make<NameValue>(("path", "Graph/VariableValue"));
            var dial = Make<RotateWithValue>(("value", named));
            // A path that matches nothing makes writes go nowhere and reads give 0.
            var lost = Make<NameValue>(("path", "Graph/Missing"));

            Host.Frames(4, 0.25f);

            Near(0.25f, shown.GetValue());
            Near(0.25f, follower.GetValue());
            // Unity reports localEulerAngles in 0..360, so the quarter-turn reading of 0.25 is
            // compared as 270.
            Near(270f, dial.transform.localEulerAngles.z, 1e-2f);
            named.SetValue(0.75f);
            Assert.Equal(0.75f, shown.GetValue());
            lost.SetValue(1f);
            Assert.Equal(0f, lost.GetValue());
            Assert.Empty(Host.Exceptions);
        }

        [Theory]
        [InlineData(0.7f, 0.9f, true, true, 0f, 0.63f)]
        [InlineData(0.7f, 0.9f, true, false, -0.2f, 0.63f)]
        [InlineData(2f, 0.75f, false, true, 1f, 1f)]
        [InlineData(2f, 0.75f, false, false, 2.75f, 1.5f)]
        public void AddAndMultipleCombineTwoValues(float a, float b, bool sub, bool clamped, float sum, float product)
        {
            VariableValue x = Var(a), y = Var(b);
            // Rows trace as 0.7 - 0.9 = -0.2, clamped to 0; 2 + 0.75 = 2.75, clamped to 1; 0.7 ×
            // 0.9 = 0.63; 2 × 0.75 = 1.5, clamped to 1.
            Near(sum, Make<AddValue>(("A", x), ("B", y), ("sub", sub), ("clamped", clamped)).GetValue());
            Near(product, Make<MultipleValue>(("A", x), ("B", y), ("clamped", clamped)).GetValue());
        }

        [Theory]
        [InlineData(true, 1f)]
        [InlineData(false, 1.5f)]
        public void InverseClampedAndConvertedValuesMapReadsAndWrites(bool clamped, float converted)
        {
            VariableValue a = Var(0.2f), b = Var(1.5f), c = Var(0.75f);
            var inverse = Make<InverseValue>(("value", a));
            var clamp = Make<ValueClamped>(("input", b));
            // The linear curve maps 0..1 onto 0..2, so reading 0.75 gives 1.5, or 1 when clamped.
            var convert = Make<ConvertValue>(("value", c), ("converter", AnimationCurve.Linear(0, 0, 1, 2)), ("clamped", clamped));

            Near(0.8f, inverse.Get());
            Assert.Equal(1f, clamp.Get());
            Near(converted, convert.Get());

            // Writes go back to the inputs: 1 - 0.3 puts 0.7 into a, and -1 is clamped to 0 before
            // it reaches b.
            inverse.SetValue(0.3f);
            clamp.SetValue(-1f);
            convert.SetValue(0.75f);
            Near(0.7f, a.GetValue());
            Assert.Equal(0f, b.GetValue());
            Assert.Equal(1f, c.GetValue());
        }

        [Theory]
        [InlineData(1.25f, true, true, 0.25f)]
        [InlineData(-0.25f, true, false, 0.75f)]
        [InlineData(1.5f, false, true, 1f)]
        [InlineData(-0.5f, false, false, -0.5f)]
        public void VariableValueWrapsThenClamps(float set, bool cycle, bool clamp, float expected)
        {
            // Wrapping comes first, so 1.25 becomes 0.25 and -0.25 becomes 0.75; without cycle,
            // clamp alone takes 1.5 to 1, and with neither, -0.5 passes unchanged.
            var variable = Make<VariableValue>(("cycle", cycle), ("clamp", clamp));
            variable.SetValue(set);
            Near(expected, variable.GetValue());
        }

        [Fact]
        public void RandomVariableAndGeneratorStayInRange()
        {
            // The starting 5 is replaced by a random value, and the read stays in 0..1 even though
            // clamping is off.
            var variable = Make<VariableValue>(("value", 5f), ("randomize", true), ("clamp", false));
            var generator = Make<GeneratorValue>(("kind", GeneratorKind.Random));
            Host.Frame();
            Assert.InRange(variable.GetValue(), 0f, 1f);
            Assert.InRange(generator.GetValue(), 0f, 1f);
        }

        [Fact]
        public void AccumulatorAddsRisesAndDrains()
        {
            VariableValue input = Var(0f);
            // The numbers match rises only: 0 → 0.2 adds 0.2 × 2 = 0.4 less the 0.01 drain, giving
            // 0.39; the fall to 0.1 adds nothing, leaving 0.38; the rise of 0.9 overshoots and is
            // capped at 1.
            var total = Make<AccumulatorValue>(("input", input), ("decrease", 0.01f), ("multiplier", 2f));
            Host.Frame();
            input.SetValue(0.2f);
            Host.Frame();
            Near(0.39f, total.GetValue());
            input.SetValue(0.1f);
            Host.Frame();
            Near(0.38f, total.GetValue());
            input.SetValue(1f);
            Host.Frame();
            Assert.Equal(1f, total.GetValue());
        }

        [Fact]
        public void DeltaGravityAndDamperStepOnEachRead()
        {
            VariableValue input = Var(0.2f), target = Var(1f);
            var delta = Make<DeltaValue>(("input", input));
            var gravity = Make<GravityValue>(("input", Var(0.5f)), ("gravity", 100f));
            var damper = Make<ValueDamper>(("value", target));
            Host.Frame();
            input.SetValue(0.5f);

            // Delta reports the change since its last read, 0.5 - 0.2 = 0.3, and then 0 because
            // nothing has moved since.
            Near(0.3f, delta.GetValue());
            Assert.Equal(0f, delta.GetValue());
            Near(0.6f, gravity.GetValue());
            // Gravity steps 0.1 per read from 0.5, and disabling and re-enabling restarts it, so
            // the next read is 0.6 again.
            Near(0.7f, gravity.GetValue());
            gravity.enabled = false;
            gravity.enabled = true;
            Near(0.6f, gravity.GetValue());
            Near(0.0095f, damper.GetValue(), 1e-6f);
            Near(0.028025f, damper.GetValue(), 1e-6f);
            // A write to the damper goes straight to its target.
            damper.SetValue(0.3f);
            Near(0.3f, target.GetValue());
        }

        [Theory]
        [InlineData(GeneratorKind.Value, 0.4f, 0.4f)]
        [InlineData(GeneratorKind.Increasing, 0.2f, 0.1f)]
        [InlineData(GeneratorKind.Decreasing, 0.8f, 0.9f)]
        [InlineData(GeneratorKind.Sinus, 0.5878f, 0.3090f)]
        [InlineData(GeneratorKind.Cosinus, 0.8090f, 0.9511f)]
        [InlineData(GeneratorKind.Curve, 0.104f, 0.028f)]
        public void GeneratorGivesItsKindByPhaseThatWritesSetAndThatWraps(GeneratorKind kind, float atFifth, float afterWrap)
        {
            // Phase advances 0.2 per 0.2 s frame, and after the write sets phase 0.9, the next
            // frame reaches 1.1 and wraps to 0.1. Value kind ignores phase and keeps 0.4;
            // Decreasing gives 1 - phase.
            var generator = Make<GeneratorValue>(("kind", kind), ("value", 0.4f), ("curve", AnimationCurve.EaseInOut(0, 0, 1, 1)));
            Host.Frame(0.2f);
            // Sinus and Cosinus match sin(π·phase) and cos(π·phase): sin 36° ≈ 0.5878 and cos 18°
            // ≈ 0.9511. Curve matches the ease-in-out 3t² - 2t³, which gives 0.104 at 0.2 and
            // 0.028 at 0.1.
            Near(atFifth, generator.GetValue(), 1e-3f);
            generator.SetValue(0.9f);
            Host.Frame(0.2f);
            Near(afterWrap, generator.GetValue(), 1e-3f);
        }

        [Fact]
        public void RealtimeGivesTheDayFractionAndRunsWithGameTime()
        {
            var clock = Make<RealtimeValue>();
            Host.Frame(0f);
            float start = clock.GetValue();
            Near((float)(DateTime.Now.TimeOfDay.TotalSeconds / 86400), start, 1e-3f);
            // 864 s is one hundredth of the 86400 s day, so the clock must advance by 0.01 with
            // game time alone.
            Host.Frame(864f);
            Near(start + 0.01f, clock.GetValue());
        }

        [Theory]
        [InlineData(4f, false, false, 0.25f, 4f)]
        [InlineData(4f, true, false, 0.75f, 8f)]
        [InlineData(12f, false, false, 1.25f, 4f)]
        [InlineData(12f, false, true, 1f, 4f)]
        public void DistanceMapsOntoItsSpanAndWritesPlaceTheTarget(float distance, bool inverted, bool clamped, float read, float placed)
        {
            var target = new GameObject("Target").transform;
            // The target lies the given distance away along the unit direction (0.6, 0.8) in xy,
            // but 5 units off in z; every row only fits if z is ignored.
            target.position = new Vector3(1 + 0.6f * distance, 1 + 0.8f * distance, 5);
            var value = Make<DistanceValue>(("target", target), ("minimum", 2f), ("inverted", inverted), ("clamped", clamped));
            value.transform.position = new Vector3(1, 1, 0);

            // A span of 8 above the minimum of 2 fits all rows: (4 - 2)/8 = 0.25, inverted 0.75,
            // and (12 - 2)/8 = 1.25, which clamps to 1.
            Near(read, value.GetValue());
            // Writing 0.25 places the target at 2 + 0.25 × 8 = 4, or at 8 when inverted because
            // 0.25 becomes 0.75.
            value.SetValue(0.25f);
            Near(0.25f, value.GetValue());
            Assert.True(new Vector3(1 + 0.6f * placed, 1 + 0.8f * placed, 5) == target.position, target.position.ToString());
        }

        [Theory]
        [InlineData(0f, 0.5f)]
        [InlineData(90f, 1f)]
        public void RaycastGivesTheHitAsAFractionOfTheRay(float angle, float expected)
        {
            var wall = new GameObject("Wall");
            // The 2×2 box centred at x = 3 has its near face at x = 2, which is half of the 4-unit
            // ray cast from the origin along +x; at 90° the ray misses and reads the full 1.
            wall.transform.position = new Vector3(3, 0, 0);
            wall.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            Near(expected, Make<RaycastValue>(("angle", angle), ("distance", 4f)).GetValue());
        }

        [Fact]
        public void DraggingRoundTheKnobTurnsItAndItsRotateValue()
        {
            MainCamera();
            var area = Make<TouchArea>(Ui("Knob area", 960, 540, 600, 600));
            var knob = Make<RotateInput>(("area", area));
            var value = Make<RotateValue>(("input", knob), ("minimum", -90f), ("maximum", 270f));

            // The press starts 100 px right of the area's centre and moves to 100 px above it,
            // sweeping 90° anticlockwise.
            Press(1060, 540);
            MoveTo(960, 640);
            Release();
            Near(90f, knob.transform.localEulerAngles.z, 1e-2f);
            // The span -90..270 covers 360°, so 90° maps to (90 + 90)/360 = 0.5, and writing 0.75
            // turns the knob to -90 + 0.75 × 360 = 180.
            Near(0.5f, value.GetValue());

            value.SetValue(0.75f);
            Near(180f, knob.GetValue());
            Near(0.75f, value.GetValue());
        }

        /// <summary>
        /// One second of a 2 s duration reads 0.5; a write sets the elapsed fraction directly, and
        /// running past the duration caps the read at 1.
        /// </summary>
        [Fact]
#pragma warning disable 612 // TimerValue is marked obsolete
        public void TimerValueGivesTheElapsedFractionUntilTheDuration()
        {
            var timer = Make<TimerInput>(("duration", 2f));
            var value = Make<TimerValue>(("timer", timer));
            Host.Frame(1f);
            Near(0.5f, value.GetValue());
            value.SetValue(0.25f);
            Near(0.25f, value.Get());
            Host.Frame(5f);
            Assert.Equal(1f, value.GetValue());
        }
#pragma warning restore 612

        [Theory]
        [InlineData(false, 0.5f, 3f)]
        [InlineData(true, 0.75f, 1f)]
        public void TransformValueReadsAndPlacesTheJointInItsBox(bool withY, float read, float yAfter)
        {
            var joint = new GameObject("Joint").transform;
            joint.localPosition = new Vector3(3, 3, 0);
            var constraint = new TransformConstraint { joint = joint, x = 1, width = 4, height = 4 };
            // The box starts at x = 1 and is 4 wide, so joint x 3 reads (3 - 1)/4 = 0.5. With the
            // y axis included the read is 0.75, which matches y 3 out of 4.
            var value = Make<TransformValue>(("constraint", constraint), ("axis", new Vector3(1, withY ? 1 : 0, 0)));

            Near(read, value.GetValue());
            // The write places x at 1 + 0.25 × 4 = 2 and, with y included, y at 0.25 × 4 = 1.
            value.SetValue(0.25f);
            Assert.Equal(new Vector3(2, yAfter, 0), joint.localPosition);
            value.enabled = false;
            // While disabled, the write leaves the joint where it was, and the read still returns
            // the first value even though the joint has moved.
            value.SetValue(1f);
            Assert.Equal(2f, joint.localPosition.x);
            Near(read, value.GetValue());
        }

        [Theory]
        [InlineData(4, true, 0.75f)]
        [InlineData(4, false, 0.25f)]
        [InlineData(0, true, 0f)]
        public void ActiveBundleGivesTheFractionInTheCheckedState(int count, bool checkIs, float expected)
        {
            var objects = new GameObject[count];
            for (int i = 0; i < count; i++) objects[i] = new GameObject("Part");
            // One of four objects is inactive, so three active give 0.75 and one inactive gives
            // 0.25; an empty array reads 0.
            if (count > 0) objects[0].SetActive(false);
            Near(expected, Make<ActiveBundle>(("objects", objects), ("checkIs", checkIs)).GetValue());
        }

        [Fact]
        public void GridValueTracksItsInputWhileTheButtonIsHeldAndSnapsItAfterRelease()
        {
            Load();
            VariableValue input = Var(0.3f);
            var button = Make<Elbenia.Components.PointerInteractable>(Ui("Button", 300, 300, 100, 100));
            var held = Make<InteractableValue>(("input", button));
            Make<GridValue>(("input", input), ("button", button), ("buttonActiveState", true));
            Press(300, 300);
            // While the button is held the input keeps the value written to it, without snapping.
            input.SetValue(0.46f);
            Host.Frame();
            Near(0.46f, input.GetValue());
            Assert.Equal(1f, held.GetValue());

            Release();
            Assert.Equal(0f, held.GetValue());
            // After release the input moves towards 0.5, reaching about 0.48 after two 0.125 s
            // frames and 0.5 after a further 0.25 s.
            Host.Frames(2, 0.125f);
            Near(0.48f, input.GetValue(), 0.002f);
            Host.Frame(0.25f);
            Near(0.5f, input.GetValue());
            held.SetValue(1f);
            Assert.Equal(1f, held.GetValue());
        }

        [Theory]
        [InlineData(0.456f, true, 0.456f, "0.46")]
        [InlineData(-0.3f, false, 0.3f, "-0.30")]
        public void UiShowsTheValue(float value, bool clockwise, float fill, string text)
        {
            VariableValue shown = Var(value);
            var image = Ui("Circle", 0, 0, 100, 100).GetComponent<Image>();
            var label = Make<Text>(Ui("Label", 0, 0, 100, 100));
            Make<CircleValue>(("image", image), ("value", shown));
            Make<TextValue>(("label", label), ("value", shown));
            Make<ColorValue>(("value", shown), ("target", image), ("from", Color.black), ("to", Color.white));
            Host.Frame();

            // The fill uses the absolute value and runs anticlockwise for negatives; the text
            // shows two decimals, and the colour runs from black to white on the value clamped to
            // 0..1.
            Assert.Equal(clockwise, image.fillClockwise);
            Near(fill, image.fillAmount);
            Assert.Equal(text, label.text);
            Near(Mathf.Clamp01(value), image.color.r);
        }

        [Fact]
        public void LinerVisualBuildsItsRibbonAndRebuildsItEachFrame()
        {
            var liner = Make<LinerVisual>();
            Host.Frame();
            Mesh mesh = liner.GetComponent<MeshFilter>().mesh;
            // The u coordinate of vertex 5 is taken as a baseline for checking the rebuild.
            float u = mesh.uv[5].x;

            Assert.Equal(mesh.vertices.Length, mesh.colors32.Length);
            Assert.Equal(mesh.vertices.Length, mesh.uv.Length);
            Assert.NotEmpty(mesh.triangles);
            Assert.All(mesh.triangles, i => Assert.InRange(i, 0, mesh.vertices.Length - 1));

            // A delay of 2 shifts that u by 2 on the next frame's rebuild.
            ChapterScene.Set(liner, "delay", 2f);
            Host.Frame();
            Near(u + 2, mesh.uv[5].x);
        }
    }
}
