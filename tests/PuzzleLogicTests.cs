/*
 * Checks several puzzle components in rooms built with RoomTest helpers: the perfocard machine,
 * the two linked statues, the ordered box keys, the Tbt12 mechanism, the C4 door choice, the ElSh
 * cursor grid, the multi-event switcher and the W15 sand wheel. Each loader or inline builder adds
 * the component and wires its parts by field name. The test then calls its public methods,
 * advances time with Host runs and asserts positions, one-shot sounds, playing animations and
 * values. Fields such as _house, _statues and _wheel keep the last built puzzle for the helpers
 * beside them.
 */
using System;
using System.Linq;
using Abandoned;
using Abandoned.Cola;
using Abandoned.Cola.Enums;
using Abandoned.Items;
using Abandoned.Puzzles.TA1000;
using Abandoned.Puzzles.TA1000.Tbt12;
using Abandoned.Puzzles.Ta3;
using Abandoned.Ta3;
using Abandoned.Ta3.Puzzles;
using Example;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using Xunit;
using Button = Abandoned.Cola.Button;

namespace Tests;

public class PuzzleLogicTests : RoomTest
{
    /// <summary>
    /// Set by LoadHouse; _one and _two are the machine's two audio sources, and the tests compare
    /// their one-shot lists.
    /// </summary>
    private HousePuzzleLogic _house;
    private PerfocardSounds _notes;
    private AudioSource _one, _two;

    /// <summary>The perfocard machine: a 14 by 14 card of cells half a unit apart, the cursor, and the piano slot holding the lamp.</summary>
    private void LoadHouse()
    {
        _notes = ScriptableObject.CreateInstance<PerfocardSounds>();
        // Fourteen clips per kind, one per column, so a note's index equals its column.
        AudioClip[] Clips(string kind) => Enumerable.Range(0, 14).Select(i => ChapterScene.Clip(kind + i)).ToArray();
        (_notes.mboxSounds, _notes.pianoSounds, _notes.errorSound, _notes.disableSound) = (Clips("mbox"), Clips("piano"), ChapterScene.Clip("error"), ChapterScene.Clip("disable"));
        LoadRoom(room =>
        {
            Transform t = (_house = Add<HousePuzzleLogic>(room, "Perfocard")).transform;
            _house.cellsObject = Child(t, "Cells");
            // Cell (r, c) sits at x = c*0.5 - 3, y = 3 - r*0.5: (0, 0) at (-3, 3), (1, 10) at (2,
            // 2.5).
            for (int r = 0; r < 14; r++)
            {
                Transform row = Child(_house.cellsObject.transform, "r" + r).transform;
                for (int c = 0; c < 14; c++) Child(row, c.ToString(), new Vector3(c * 0.5f - 3, 3 - r * 0.5f));
            }
            (_house.head, _house.verticalLine, _house.horizontalLine) = (Child(t, "Head", new Vector3(5, 5)), Child(t, "Vertical"), Child(t, "Horizontal"));
            (_house.headChangeDuration, _house.rowPlaybackDelay, _house.perfocardSounds) = (0.1f, 0.1f, _notes);
            (_house.audioSourceOne, _house.audioSourceTwo, _house.audioPianoFail) = (_one = Sound(t, "One"), _two = Sound(t, "Two"), Sound(t, "Fail"));
            // The slot starts with one removable lamp, which a failed playback is expected to hand
            // back.
            _house.piano = With(Add<ItemInput>(t, "Piano"), "item", ChapterScene.Lamp, "removable", true, "currentCount", 1);
            _house.puzzleSolve = Val(t, "Solved");
        });
    }

    private Vector3 Cell(int row, int column) => _house.cellsObject.transform.Find("r" + row + "/" + column).position;

    /// <summary>
    /// A punched cell is one whose object is inactive.
    /// </summary>
    private bool Punched(int row, int column) => !_house.cellsObject.transform.Find("r" + row + "/" + column).gameObject.activeSelf;

    /// <summary>Moves the cursor and waits out each glide.</summary>
    private static void Step(Action move, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            move();
            // 0.12 s outlasts the 0.1 s glide and row delay set in LoadHouse.
            Host.Run(0.12f);
        }
    }

    [Fact]
    public void PerfocardCursorGlidesClampedAndPunchesButNotPredefinedCells()
    {
        LoadHouse();
        // LoadHouse puts the head at (5, 5), off the card, so this shows that loading moves it
        // onto cell (0, 0).
        Near(Cell(0, 0), _house.head.transform.position);

        // Down, called while the right glide runs, does not take the head to row 1: it ends on (0,
        // 1).
        _house.CellRight();
        _house.CellDown();
        Host.Run(0.05f);
        // Midway through the glide from x -3 to -2.5 the head is partway along.
        Assert.InRange(_house.head.transform.position.x, -2.9f, -2.6f);
        Host.Run(0.06f);
        Near(Cell(0, 1), _house.head.transform.position);
        // The guide lines track the head: the vertical one at its x, the horizontal one at its y.
        Assert.Equal((-2.5f, 3f), (_house.verticalLine.transform.position.x, _house.horizontalLine.transform.position.y));
        Step(_house.CellUp);
        // Up on row 0 and the second Left on column 0 are clamped, leaving the head on (0, 0).
        Step(_house.CellLeft, 2);
        _house.ChangeCurrentCell(true);
        Assert.True(Punched(0, 0));
        _house.ChangeCurrentCell(false);
        Assert.Equal(new[] { _notes.mboxSounds[1], _notes.mboxSounds[1], _notes.mboxSounds[0], _notes.mboxSounds[0], _notes.mboxSounds[0], _notes.disableSound }, _one.PlayedOneShots);
        Step(_house.CellDown);
        // Down and then ten steps right reach (1, 10).
        Step(_house.CellRight, 10);
        _one.PlayedOneShots.Clear();
        _two.PlayedOneShots.Clear();
        // Cell (1, 10) is punched from the start, so clearing it is refused with the error sound
        // and it stays punched.
        _house.ChangeCurrentCell(false);
        Step(_house.CellLeft);
        _house.ChangeCurrentCell(true);

        Assert.Equal((false, true, true), (Punched(0, 0), Punched(1, 10), Punched(1, 9)));
        Assert.Equal(new[] { _notes.errorSound }, _one.PlayedOneShots);
        Assert.Equal(new[] { _notes.mboxSounds[9], _notes.mboxSounds[9] }, _two.PlayedOneShots);
    }

    [Fact]
    public void PerfocardPlaybackFailsGivingThePianoItemBackThenPlaysTheAnswerRowByRowAndSolves()
    {
        LoadHouse();
        // Playing the card with only its predefined holes and then the piano fails: no solve, one
        // fail sound, the lamp back in the inventory with the slot empty, and input unblocked
        // again.
        _house.PlayPerfocardMbox();
        Host.Run(1.5f);
        _house.StartPlayPiano();
        Host.Run(1.5f);
        Assert.Equal((0, 1, 0, false), (_house.puzzleSolve.Value, _house.audioPianoFail.PlayCount, _house.piano.Count, BlockInputManager.Instance.IsBlocked));
        Assert.True(Resolve<IInventory>().Contains(ChapterScene.Lamp));
        int row = 0, column = 0;
        // Punches one hole on each even row, moving sideways first and then down: from (0, 6) to
        // (2, 10) is four steps right and two down.
        foreach ((int r, int c) in new[] { (0, 6), (2, 10), (4, 11), (6, 9), (8, 10), (10, 8), (12, 6) })
        {
            Step(c > column ? (Action)_house.CellRight : _house.CellLeft, Math.Abs(c - column));
            Step(_house.CellDown, r - row);
            (row, column) = (r, c);
            _house.ChangeCurrentCell(true);
        }
        _one.PlayedOneShots.Clear();
        _two.PlayedOneShots.Clear();

        _house.StartPlayPiano();
        // Piano playback starts at once with column 6 of row 0 on the first source and blocks
        // input.
        Assert.Equal((_notes.pianoSounds[6], true), (_one.PlayedOneShots.Single(), BlockInputManager.Instance.IsBlocked));
        Host.Run(0.45f);
        Assert.Equal(new[] { 10, 10, 10, 11 }.Select(i => _notes.pianoSounds[i]), _two.PlayedOneShots);
        // Midway through playback the puzzle is still unsolved; the solve and the unblocking
        // arrive within the next second.
        Assert.Equal(0, _house.puzzleSolve.Value);
        Host.Run(1);

        Assert.Equal((1, false), (_house.puzzleSolve.Value, BlockInputManager.Instance.IsBlocked));
    }

    private TmpStatues[] _statues;
    /// <summary>
    /// _solved is one value shared by both statues as puzzleSolved.
    /// </summary>
    private Button _solved;

    /// <summary>Two linked statues, each with its coin slot, plate, transition and three plates; solutions 1 and 2.</summary>
    private void LoadStatues(double solved = 0)
    {
        LoadRoom(room =>
        {
            _solved = Val(room, "Solved", solved);
            // Statues at x -3 and 3; each has its coin slot one unit below and its exit four units
            // above.
            _statues = new[] { -3, 3 }.Select(x =>
            {
                Transform t = Add<Transform>(room, "Statue" + x, new Vector3(x, 0), false);
                Skeleton(t.gameObject, 0.2f, "hidden", "unhidding", "p0", "p1", "p2", "solving", "solved");
                var statue = With(t.gameObject.AddComponent<TmpStatues>(), "_coins", With(Add<BoxCollider2D>(t, "Coins", -Vector3.up).gameObject.AddComponent<ItemInput>(), "item", ChapterScene.Lamp),
                    "_plate", Btn(t, "Plate", Vector3.zero), "_solution", x < 0 ? 1 : 2, "_transition", Add<BoxCollider2D>(t, "Exit", Vector3.up * 4, false).gameObject.AddComponent<Transition>(),
                    "_plates", new[] { "p0", "p1", "p2" }, "_moving", Sound(t, "Moving"));
                (statue.coinPlaced, statue.puzzleSolved) = (Val(t, "Coin"), _solved);
                return statue;
            }).ToArray();
            // Siblings are linked both ways inside the builder, before either statue is enabled.
            With(_statues[0], "_sibling", _statues[1]);
            With(_statues[1], "_sibling", _statues[0]);
        });
        // The statues are enabled together only after linking, then run briefly so their first
        // animation is playing.
        foreach (TmpStatues statue in _statues) statue.gameObject.SetActive(true);
        Host.Run(0.05f);
    }

    private static bool Shows(Component statue, string part) => statue.transform.Find(part).gameObject.activeSelf;

    [Fact]
    public void StatuesRevealPlatesForCoinsCycleThemAndSolveTogether()
    {
        LoadStatues();
        Assert.Equal(("hidden", false), (Playing(_statues[0]), Shows(_statues[0], "Plate")));

        // Each statue needs its own lamp put and selected before its coin slot, one unit below, is
        // pressed.
        foreach (TmpStatues statue in _statues)
        {
            Resolve<IInventory>().Put(ChapterScene.Lamp);
            Resolve<IInventory>().Select(ChapterScene.Lamp);
            Press(statue.transform.position + -Vector3.up);
            Assert.Equal(("unhidding", false, 1), (Playing(statue), Shows(statue, "Coins"), statue.coinPlaced.Value));
        }
        Host.Run(0.25f);
        Assert.True(Shows(_statues[0], "Plate"));
        Press(_statues[0], _statues[0]);
        Assert.Equal("p1", Playing(_statues[0]));
        Host.Run(0.25f);
        Press(_statues[1]);
        Host.Run(0.25f);
        Assert.Equal(0, _solved.Value);
        Press(_statues[1]);
        Host.Run(0.25f);
        Press(_statues[0]);

        Assert.Equal(1, _solved.Value);
        Assert.Equal(new[] { ("solved", true), ("solving", true) }, _statues.Select(s => (Playing(s), Shows(s, "Exit"))));
    }

    [Fact]
    public void SolvedStatuesShowSolvedOnEnable()
    {
        // With the shared value already 1, enabling goes straight to solved with both exits shown.
        LoadStatues(1);

        Assert.Equal(new[] { ("solved", true), ("solved", true) }, _statues.Select(s => (Playing(s), Shows(s, "Exit"))));
    }

    [Fact]
    public void BoxWrongOrderFailsAndResetsThenRightOrderShowsTheHammer()
    {
        Button[] keys = null;
        Button lever = null;
        GameObject hammer = null, box = null;
        LoadRoom(room =>
        {
            (keys, lever, hammer, box) = (Buttons(room, 10, ButtonType.Push), Btn(room, "Lever", Vector3.one, ButtonType.Push), Add<Transform>(room, "Hammer", active: false).gameObject, Child(room, "Box"));
            With(box.AddComponent<PuzzleTbt22>(), "_butons", keys.Select(k => Skeleton(k.gameObject, 0.2f, "button_press", "button_release")).ToArray(),
                "_lever", Skeleton(lever.gameObject, 0.2f, "lever_fail", "lever_sucsess"), "_hammer", hammer, "_box", Skeleton(box, 0.2f, "box_release", "box_released"));
        });
        // Presses the keys in the given order, then the lever, and waits half a second.
        void Pull(params int[] order)
        {
            Press(order.Select(i => keys[i]).Append(lever).ToArray());
            Host.Run(0.5f);
        }

        // This order differs from the accepted one only in its last two keys, so the whole
        // sequence must match, not just the set of keys.
        Pull(0, 5, 8, 4, 2, 9, 7, 6, 3, 1);
        Assert.Equal(("lever_fail", 0, false), (Playing(lever), lever.Value, hammer.activeSelf));
        Assert.All(keys, k => Assert.Equal("button_release", Playing(k)));
        // The failed pull reset the keys, so the accepted order can be entered from scratch.
        Pull(0, 5, 8, 4, 2, 9, 7, 6, 1, 3);

        Assert.Equal((true, "lever_sucsess", "box_released"), (hammer.activeSelf, Playing(lever), Playing(box.transform)));
    }

    [Fact]
    public void Tbt12PhaseMovesAllItsParts()
    {
        Transform m = null;
        LoadRoom(room =>
        {
            var logic = (m = Child(room, "Machine").transform).gameObject.AddComponent<PuzzleTbt12>();
            // Adds each named part under the machine and assigns it to the logic's field of the
            // same name.
            void Parts<T>(string names, Func<T, T> setup) where T : Component
            {
                foreach (string name in names.Split(' ')) With(logic, name, setup(Add<T>(m, name)));
            }
            // Sticks get a target one unit up; spring gears get Spring and Gear children.
            Parts<Stick>("_stickLeft _stickRight _stickTop _stickBottom", s => With(s, "_to", Vector3.up));
            Parts<Tumbler>("_tumblerHorizontal _tubmlerVertical", t => t);
            Parts<GearWithSpring>("_gearLeft _gearRight _gearTop _gearBottom", g => With(g, "_spring", Child(g.transform, "Spring").transform, "_gear", Child(g.transform, "Gear").transform));
            Parts<Gear>("_gearLarge _gearMiddle _gearLittleTop _gearLittleBottom _gearHandleTop _gearHandleBottom", g => g);
        });
        float before = m.Find("_stickLeft").localPosition.y;
        Host.Run(0.3f);
        // v is the left stick's height after 0.3 s; every other part is checked against it.
        float v = m.Find("_stickLeft").localPosition.y;

        Assert.NotEqual(before, v, 2);
        // Each part follows v linearly: with v = 0.4 the right stick is at 0.6, the horizontal
        // tumbler at 12 degrees, the top spring's scale at 0.75, the top gear at x -2.68, the
        // bottom handle at 36 degrees and the little top gear at 333 degrees.
        float[] expected = { 1 - v, 30 * v, 0.65f + 0.25f * v, -3 + 0.8f * v, 90 * v, 360 - 67.5f * v };
        float[] actual = { m.Find("_stickRight").localPosition.y, m.Find("_tumblerHorizontal").localEulerAngles.z, m.Find("_gearTop/Spring").localScale.y,
            m.Find("_gearTop/Gear").localPosition.x, m.Find("_gearHandleBottom").localEulerAngles.z, m.Find("_gearLittleTop").localEulerAngles.z };
        // Each difference must lie within 0.01 either way.
        Assert.All(expected.Zip(actual, (e, a) => e - a), d => Assert.InRange(d, -0.01f, 0.01f));
    }

    [Fact]
    public void C4OpensTheSelectedDoorsTransitionAfterTheReset()
    {
        C4Logic logic = null;
        LoadRoom(room =>
        {
            // Kept inactive so the lock value can be set to 1 before the component enables.
            logic = Add<C4Logic>(room, "C4", active: false);
            (logic.puzzle, logic.solvedObjects, logic.puzzleConditions) = (Puzzle<BlankPuzzle>(room, "_value", Val(room, "Lock")), new[] { Child(room, "Open") }, Buttons(room, 2, ButtonType.Push));
            // Two instant transitions, to Hall and to Study, one per door condition in the same
            // order.
            logic.puzzleTransitions = new[] { "Hall", "Study" }.Select(to => With(Add<BoxCollider2D>(Child(room, "Exits" + to).transform, to, new Vector3(7, 4)).gameObject.AddComponent<Transition>(),
                "destination", to, "kind", TransitionType.Instant)).ToArray();
        });
        logic.puzzle.Value = 1;
        // Enabling clears the lock value and leaves the open object hidden.
        logic.gameObject.SetActive(true);
        Assert.Equal((0, false), (logic.puzzle.Value, logic.solvedObjects[0].activeSelf));
        logic.LoadPortal();
        Press(logic.puzzleConditions[1]);

        logic.DoorSelected();
        Assert.Equal((0, 0, true, "Hall"), (logic.puzzleConditions[0].Value, logic.puzzleConditions[1].Value, logic.solvedObjects[0].activeSelf, Scene.Map.LocationName));
        // DoorSelected cleared both conditions, yet the next LoadPortal still takes the Study
        // transition chosen by pressing the second one.
        logic.LoadPortal();
        Host.Run(0.5f);

        Assert.Equal("Study", Scene.Map.LocationName);
    }

    [Fact]
    public void ElShCursorWrapsAndCommitsOnFinalize()
    {
        ElShLogic grid = null;
        LoadRoom(room =>
        {
            grid = Add<ElShLogic>(room, "Grid");
            foreach (string name in "preXValue preYValue preXyValue xValue yValue xyValue".Split(' ')) With(grid, name, Val(room, name));
        });

        // SubX from 0 wraps to 2; preXy is 100*y + x, so (2, 1) gives 102, while xyValue stays 0
        // until FinalizeXYMove commits.
        grid.SubX();
        grid.AddY();
        Assert.Equal((2, 1, 102, 0), (grid.preXValue.Value, grid.preYValue.Value, grid.preXyValue.Value, grid.xyValue.Value));
        grid.FinalizeXYMove();
        Assert.Equal((2, 1, 102), (grid.xValue.Value, grid.yValue.Value, grid.xyValue.Value));
        // AddX from 2 wraps to 0, and two SubY from 1 wrap through 0 to 2, giving (0, 2, 200)
        // while the committed x stays 2.
        grid.AddX();
        grid.SubY();
        grid.SubY();

        Assert.Equal((0, 2, 200, 2), (grid.preXValue.Value, grid.preYValue.Value, grid.preXyValue.Value, grid.xValue.Value));
    }

    /// <summary>
    /// The chosen column is the last state above zero, or the first when none is: (1, 1, 0.5) picks
    /// the third, which turns both objects off.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 0, true, false)]
    [InlineData(0, 1, 0, false, true)]
    [InlineData(1, 1, 0.5, false, false)]
    public void MultieventObjectsFollowTheHighestStateAboveZero(double a, double b, double c, bool first, bool second)
    {
        GameObject[] objects = null;
        LoadRoom(room =>
        {
            var logic = Add<Multievent_Logic>(room, "Logic");
            logic.states = new AbstractValue[] { Val(room, "A", a), Val(room, "B", b), Val(room, "C", c) };
            logic.objects = objects = new[] { Child(room, "First"), Child(room, "Second") };
            // Row i lists whether object i is active for each chosen column.
            logic.objectsStates = new[] { new[] { true, false, false }, new[] { false, true, false } }.Select(s => new Multievent_Logic.Sbw14_1LogicObjectStates { states = s }).ToArray();
        });
        Host.Frame();

        Assert.Equal(new[] { first, second }, objects.Select(o => o.activeSelf));
    }

    private W15Logic _wheel;

    /// <summary>A wheel of four containers of two segments (a unit of sand each), container 0 at the bottom; solved with one segment in container 1.</summary>
    private void LoadWheel(params int[] sand)
    {
        LoadRoom(room =>
        {
            _wheel = Add<W15Logic>(room, "Wheel");
            // Four containers under the wheel; the linear curve over 0.2 s turns it at a steady
            // rate, and solvedSegments asks for one segment in container 1.
            _wheel.containers = Enumerable.Range(0, 4).Select(i =>
            {
                var container = Add<W15Container>(_wheel.transform, "C" + i);
                (container.sandTop, container.sandBottom) = (Add<SpriteRenderer>(container.transform, "Top"), Add<SpriteRenderer>(container.transform, "Bottom"));
                (container.fullSegmentHeight, container.segmentFillDuration) = (2, 0.1f);
                return container;
            }).ToArray();
            (_wheel.rotateCurve, _wheel.rotateDuration, _wheel.initSegments) = (AnimationCurve.Linear(0, 0, 1, 1), 0.2f, sand);
            (_wheel.solvedSegments, _wheel.resultValue) = (new[] { 0, 1, 0, 0 }, Val(room, "Result"));
        });
    }

    private static (float top, float bottom) Fill(W15Container container) => (container.sandTop.size.y, container.sandBottom.size.y);

    [Fact]
    public void W15TurnFlipsBottomContainersAndDumperFillsTheBottomOne()
    {
        LoadWheel(1, 0, 0, 0);
        W15Container first = _wheel.containers[0], second = _wheel.containers[1];
        // Container 0's single segment starts in its top sprite.
        Assert.Equal((1f, 0f), Fill(first));

        // A quarter turn: at 0.1 s the wheel is partway, by 0.25 s it is at 90 degrees, and
        // container 0's sand is flowing from top to bottom.
        _wheel.Rotate();
        Host.Run(0.1f);
        Assert.InRange(_wheel.transform.eulerAngles.z, 30, 60);
        Host.Run(0.15f);
        Assert.Equal(90, _wheel.transform.eulerAngles.z, 2);
        Assert.InRange(Fill(first).bottom, 0.1f, 0.9f);
        Host.Run(0.1f);
        Assert.Equal(((0f, 1f), false, 0), (Fill(first), first.IsTop, _wheel.resultValue.Value));
        // The dumper pours container 0's segment into container 1, the solved layout, so the
        // result becomes 1.
        _wheel.OpenDumper(0.5f);
        Host.Run(0.2f);

        Assert.Equal((0, 1, 1f, 1), (first.Segments, second.Segments, Fill(second).top, _wheel.resultValue.Value));
    }

    [Fact]
    public void W15DumperPoursOnlyWhatFitsIntoTheBottomOne()
    {
        // Container 0 has room for one more segment, so only one of container 1's two moves: (1,
        // 2, 2, 0) becomes (2, 1, 2, 0).
        LoadWheel(1, 2, 2, 0);

        _wheel.OpenDumper(0);
        _wheel.OpenDumper(2.5f);
        _wheel.OpenDumper(0.5f);
        _wheel.Rotate();
        Host.Run(0.3f);

        Assert.Equal(new[] { 2, 1, 2, 0 }, _wheel.containers.Select(c => c.Segments));
        Assert.Equal(0, _wheel.transform.eulerAngles.z, 2);
    }
}
