/*
 * Exercises the room puzzles end to end: each test builds a room through LoadRoom, sets private
 * serialized fields by name with With, opens the puzzle, drives it with presses and advances time
 * with Host.Run before asserting on positions, colours, sounds played and the puzzle's Value.
 * Order matters throughout: a press starts tweens, and only a later Host.Run lets them reach their
 * end state. The keypad tests share the _keys, _digits, _light, _numbers, _hatch and _opened
 * fields, which LoadCode fills on each call before the test body reads them.
 */
using System.Collections.Generic;
using System.Linq;
using Abandoned;
using Abandoned.Cola.Components;
using Abandoned.Cola.Enums;
using Abandoned.Puzzles;
using Abandoned.Puzzles.Ta3;
using DG.Tweening;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Button = Abandoned.Cola.Button;

namespace Tests;

/// <summary>
/// Each test loads its own room through LoadRoom and then drives it with Press, Down and Host.Run,
/// so no room state carries from one test to the next.
/// </summary>
public class PuzzleTests : RoomTest
{
    /// <summary>
    /// Read through the singleton on every access, so each assertion sees the blocking state at
    /// that moment of simulated time.
    /// </summary>
    private static bool Blocked => BlockInputManager.Instance.IsBlocked;

    [Fact]
    public void PuzzleOpensSlidingInBlockingInputAndClosesOnOverlayClick()
    {
        BlankPuzzle puzzle = null;
        // The hatch collider at (6, -4) carries a ButtonActivator of kind Activate whose target is
        // the puzzle object, so pressing that point is what opens the puzzle; puzzle is assigned
        // inside the argument list, which sets the outer variable when the lambda runs.
        LoadRoom(room => With(Add<BoxCollider2D>(room, "Hatch", new Vector3(6, -4)).gameObject.AddComponent<ButtonActivator>(), "_kind", ButtonActivator.ActivationType.Activate,
            "_target", (puzzle = Puzzle<BlankPuzzle>(room, "_value", Val(room, "Lock"), "_soundOpen", Sound(room, "open"), "_soundClose", Sound(room, "close"))).gameObject));
        var events = new List<string>();
        puzzle.OnPuzzleOpen.AddListener(() => events.Add("open"));
        puzzle.OnPuzzleClose.AddListener(() => events.Add("close"));
        // The Overlay child is found by name; its shown colour should be a 0.4 alpha black while
        // open and fully transparent once closed.
        Transform overlay = puzzle.transform.Find("Overlay");

        // Right after the press the body is still off to the left (x below -5), so the slide-in
        // has only started, and input is blocked during it.
        Press(new Vector3(6, -4));
        Assert.True(Body(puzzle).localPosition.x < -5 && Blocked);
        // A press during the slide-in is expected to do nothing: after 0.5 s the puzzle is still
        // open, input is free again and only the open event has fired.
        Press(Vector3.zero);
        Host.Run(0.5f);
        Near(Vector3.zero, Body(puzzle).localPosition);
        Near(new Color(0, 0, 0, 0.4f), Shown(overlay));
        Assert.Equal((false, 1), (Blocked, events.Count));
        // A press on the overlay while open starts closing, and input blocks again for the 0.3 s
        // slide out.
        Press(Vector3.zero);
        Assert.True(Blocked);
        Host.Run(0.3f);

        // Closing ends with the object inactive, the body parked at x = -20, the overlay
        // transparent and each sound played once, open before close.
        Assert.False(puzzle.gameObject.activeSelf || Blocked);
        Near(new Vector3(-20, 0), Body(puzzle).localPosition);
        Assert.Equal((0, 1, 1), (Shown(overlay).a, Played("open"), Played("close")));
        Assert.Equal(new[] { "open", "close" }, events);
    }

    [Fact]
    public void SolvingSetsValueClosesAt1_1AndFiresSolvedAt1_4()
    {
        BlankPuzzle puzzle = null;
        SpriteRenderer led = null;
        // The lever is a Push button used as the puzzle's value source; the Led child is the
        // renderer the puzzle lights, starting at alpha 0.
        LoadRoom(room => With(puzzle = Puzzle<BlankPuzzle>(room), "_value", Btn(Body(puzzle), "Lever", Vector3.right, ButtonType.Push), "_led", led = Add<SpriteRenderer>(puzzle.transform, "Led")));
        float closed = 0, fired = 0;
        puzzle.OnPuzzleClose.AddListener(() => closed = Time.time);
        puzzle.OnPuzzleSolved.AddListener(() => fired = Time.time);
        Open(puzzle);
        Assert.Equal(0, led.color.a);

        Down(Vector3.right);
        // Time.time at the solving press is the reference for the delays recorded by the close and
        // solved listeners.
        float solved = Time.time;
        Assert.Equal(1, puzzle.Value);
        Host.Run(2);

        // Both delays are rounded to one decimal to absorb frame steps: close comes about 1.1 s
        // after solving, the solved event about 1.4 s after, and by then the puzzle object is
        // inactive.
        Assert.Equal((1.1, 1.4, false), (System.Math.Round(closed - solved, 1), System.Math.Round(fired - solved, 1), puzzle.gameObject.activeSelf));
        Near(Color.white, led.color);
    }

    /// <summary>
    /// With _disableOnSolve true, enabling an already solved puzzle leaves it inactive and input
    /// free; with false it opens normally and blocks input.
    /// </summary>
    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void SolvedBlankPuzzleHidesOnEnableUnlessToldOtherwise(bool disableOnSolve, bool opens)
    {
        BlankPuzzle puzzle = null;
        LoadRoom(room => puzzle = Puzzle<BlankPuzzle>(room, "_value", Val(room, "Lock"), "_disableOnSolve", disableOnSolve));
        // The value is set before activation, so the solved state is already in place when the
        // object is enabled.
        puzzle.Value = 1;

        puzzle.gameObject.SetActive(true);

        Assert.Equal((opens, opens), (puzzle.gameObject.activeSelf, Blocked));
    }

    /// <summary>
    /// Keypad parts shared between LoadCode and the Ta3 tests; LoadCode replaces them on each call.
    /// </summary>
    private Button[] _keys;
    private SpriteRenderer[] _digits;
    private SpriteRenderer _light;
    private Sprite[] _numbers;
    private Button _hatch, _opened;

    /// <summary>The keypad: keys 0 to 10 in a row, four digits, the light and the hatch buttons with its skeleton; the code is 1234.</summary>
    private Ta3CodePuzzle LoadCode()
    {
        Ta3CodePuzzle puzzle = null;
        // Ten digit sprites, so _numbers[n] is the sprite expected on screen after key n.
        _numbers = Sprites(10);
        LoadRoom(room =>
        {
            Transform body = Body(puzzle = Puzzle<Ta3CodePuzzle>(room)), screen = Child(body, "Screen").transform;
            _digits = Enumerable.Range(0, 4).Select(i => Add<SpriteRenderer>(screen, "D" + i)).ToArray();
            // Keys 0 to 9 enter digits and key 10 confirms in the tests below; the Stash skeleton
            // plays opening and closing, which the hatch test waits on.
            With(puzzle, "_animation", Skeleton(Child(body, "Stash"), 0.5f, "opening", "closing"), "_password", new[] { 1, 2, 3, 4 }, "_buttonsPressed", Sprites(11),
                "_buttons", _keys = Buttons(Child(body, "Keys").transform, 11), "_light", _light = Add<SpriteRenderer>(body, "Light"), "_digits", _digits, "_digitSprites", _numbers,
                "_hatch", _hatch = Btn(body, "Hatch", new Vector3(-4, 3)), "_hatchOpened", _opened = Btn(body, "Opened", new Vector3(4, 3)),
                "_wrong", Gradient(Color.red, Color.black), "_good", Color.green, "_soundIncorrect", Sound(room, "wrong"));
        });
        Open(puzzle);
        return puzzle;
    }

    /// <summary>
    /// Presses keys by index in order, e.g. Keys(1, 2) presses _keys[1] and then _keys[2].
    /// </summary>
    private void Keys(params int[] keys) => Press(keys.Select(k => _keys[k]).ToArray());

    [Fact]
    public void Ta3HatchBlocksKeysThenRightCodeAfterFifthDigitSolves()
    {
        Ta3CodePuzzle puzzle = LoadCode();
        Transform stash = Body(puzzle).Find("Stash");
        GameObject keys = Body(puzzle).Find("Keys").gameObject;

        // The second hatch press during opening changes nothing: the stash still plays opening,
        // and the keys and the Opened button stay hidden until it ends.
        Press(_hatch, _hatch);
        Assert.Equal(("opening", false, false), (Playing(stash), keys.activeSelf, _opened.gameObject.activeSelf));
        Host.Run(0.5f);
        Assert.Equal((true, false), (_opened.gameObject.activeSelf, keys.activeSelf));
        Press(_opened);
        Assert.Equal("closing", Playing(stash));
        Host.Run(0.6f);
        Assert.Equal((false, true), (_opened.gameObject.activeSelf, keys.activeSelf));
        // A fifth digit after a full display starts a new entry with that digit: 9, 9, 9, 9, 1
        // leaves only the 1 shown in the first slot.
        Keys(9, 9, 9, 9, 1);
        Assert.Equal(new[] { _numbers[1], null, null, null }, _digits.Select(d => d.sprite));
        Keys(2, 3, 4);
        Assert.Equal(_numbers.Skip(1).Take(4), _digits.Select(d => d.sprite));
        // Key 10 confirms 1234: within 0.5 s the light is green and the value is 1, and 1.2 s
        // later the puzzle has closed.
        Keys(10);
        Host.Run(0.5f);
        Near(Color.green, _light.color);
        Assert.Equal(1, puzzle.Value);
        Host.Run(1.2f);

        Assert.False(puzzle.gameObject.activeSelf);
    }

    /// <summary>
    /// Both a wrong full code and a two-digit code count as wrong on confirm.
    /// </summary>
    [Theory]
    [InlineData(9, 9, 9, 4)]
    [InlineData(1, 2)]
    public void Ta3WrongOrShortCodeFlashesWrongThenClears(params int[] code)
    {
        Ta3CodePuzzle puzzle = LoadCode();

        // Appends the confirm key, e.g. {1, 2} becomes 1, 2, 10.
        Keys(code.Append(10).ToArray());
        Host.Run(0.9f);
        // At 0.9 s the red to black wrong gradient is near its middle, and the last digit carries
        // the same colour as the light.
        Assert.InRange(_light.color.r, 0.4f, 0.6f);
        Assert.Equal(_light.color, _digits[3].color);
        // Key 5 pressed during the flash leaves nothing behind: once it ends every digit is empty
        // and transparent, with one wrong sound and the value still 0.
        Keys(5);
        Host.Run(1);
        Assert.All(_digits, d => Assert.True(d.sprite == null && d.color.a == 0));
        Assert.Equal((1, 0), (Played("wrong"), puzzle.Value));
        Keys(1, 2, 3);
        Assert.Same(_numbers[1], _digits[0].sprite);

        // The short code 123 is wrong too, so the wrong sound count reaches 2 and the value stays
        // 0.
        Keys(10);
        Host.Run(0.5f);
        Assert.Equal((2, 0), (Played("wrong"), puzzle.Value));
    }

    [Fact]
    public void DigitDisplaySetsClearsAndBlinksWrong()
    {
        DigitDisplay display = null;
        Image image = null;
        // The settings supply ten sprites; Set(12) later shows Numbers[2], the sprite for 12 mod
        // 10.
        var settings = ScriptableObject.CreateInstance<DigitSettings>();
        settings.Numbers = Sprites(10);
        LoadRoom(room =>
        {
            (image = Add<Image>(room, "Digit")).color = Color.red;
            display = With(image.gameObject.AddComponent<DigitDisplay>(), "_settings", settings);
        });
        // Advances time and then reads the image's alpha, so each call both runs and samples.
        float Alpha(float seconds)
        {
            Host.Run(seconds);
            return image.color.a;
        }
        // The image starts hidden even though its colour is red.
        Assert.Equal(0, image.color.a);

        display.Set(12);
        // Set fades the alpha in to 1 within 0.3 s while keeping the red tint.
        Assert.Equal(1, Alpha(0.3f));
        Assert.Equal((settings.Numbers[2], Color.red), (image.sprite, image.color));
        display.Set(4);
        // Clear(true) hides at once: alpha is 0 right away and stays 0.
        display.Clear(true);
        Assert.Equal((0, 0), (image.color.a, Alpha(0.3f)));
        display.Set(3);
        Alpha(0.3f);
        // Plain Clear fades: alpha is still 1 right after the call and 0 after 0.3 s.
        display.Clear();
        Assert.Equal((1, 0), (image.color.a, Alpha(0.3f)));
        display.Set(1);
        Alpha(0.3f);
        display.Wrong(DOTween.Sequence());

        // Tuple elements are evaluated left to right, so the samples come at 0.2, 0.4 and 1.35 s:
        // the Wrong blink reads about 0, then 1, then 0 once it is over.
        Assert.Equal((0, 1, 0), (System.Math.Round(Alpha(0.2f), 1), System.Math.Round(Alpha(0.2f), 1), Alpha(0.95f)));
    }

    [Fact]
    public void Sh5KeyInsertedSolvesAfterItsDelay()
    {
        Sh5Key puzzle = null;
        Button key = null;
        // The key is a Push button dimmed to grey so the insert can be seen turning it white.
        LoadRoom(room => With(puzzle = Puzzle<Sh5Key>(room, "_soundInsert", Sound(room, "insert")), "_key", key = Btn(Body(puzzle), "Key", Vector3.one, ButtonType.Push)));
        key.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f);
        Open(puzzle);

        Press(key);
        Host.Run(0.3f);
        // 0.3 s after the press the key is white but the value is still 0; the solve lands within
        // the next 0.3 s with one insert sound.
        Assert.Equal((Color.white, 0), (Shown(key), puzzle.Value));
        Host.Run(0.3f);

        Assert.Equal((1, 1), (puzzle.Value, Played("insert")));
    }

    [Fact]
    public void Sh5LampsSolveWhenTheLitLampsMatchThePassword()
    {
        Sh5Lamps puzzle = null;
        Button[] lamps = null;
        // The password { true, false, true } wants lamps 0 and 2 lit and lamp 1 off.
        LoadRoom(room => With(puzzle = Puzzle<Sh5Lamps>(room, "_buttonPassword", new[] { true, false, true }, "_soundOn", Sound(room, "on"), "_soundOff", Sound(room, "off")),
            "_buttons", lamps = Buttons(Body(puzzle), 3, ButtonType.Toggle)));
        Open(puzzle);
        Assert.All(lamps, l => Assert.Equal(0, Shown(l).a));

        // Lighting lamps 0 and 1 shows lamp 1 red, since the password wants it off.
        Press(lamps[0], lamps[1]);
        Host.Run(0.6f);
        Assert.Equal(Color.red, Shown(lamps[1]));
        // Toggling lamp 1 off and lamp 2 on matches the password: three on sounds, one off sound,
        // lit lamps green and lamp 1 back to transparent red.
        Press(lamps[1], lamps[2]);
        Host.Run(0.6f);

        Assert.Equal((1, 3, 1), (puzzle.Value, Played("on"), Played("off")));
        Assert.Equal(new[] { Color.green, new Color(1, 0, 0, 0), Color.green }, lamps.Select(Shown));
    }

    [Fact]
    public void Sh5MapCellsStepOncePerFadeAndSolve()
    {
        Sh5Map puzzle = null;
        Sh5MapCell[] cells = null;
        Sprite[] maps = Sprites(3);
        // Each cell steps through the three map sprites; the password { 2, 1 } wants cell 0 at
        // index 2 and cell 1 at index 1.
        LoadRoom(room => With(puzzle = Puzzle<Sh5Map>(room, "_password", new[] { 2, 1 }, "_soundChange", Sound(room, "change")),
            "_cells", cells = Buttons(Body(puzzle), 2).Select(b => With(b.gameObject.AddComponent<Sh5MapCell>(), "_maps", maps)).ToArray()));
        Open(puzzle);
        var first = cells[0].GetComponent<SpriteRenderer>();

        // Two quick presses step cell 0 only once: Index is 1 while the sprite still shows maps[0]
        // until the 0.35 s fade is over.
        Press(cells[0], cells[0]);
        Assert.Equal((1, maps[0]), (cells[0].Index, first.sprite));
        Host.Run(0.35f);
        Assert.Equal((maps[1], Color.white, 0), (first.sprite, first.color, puzzle.Value));
        // Cell 0 reaches index 2 and cell 1 index 1, matching the password at once, and solving
        // disables every cell.
        Press(cells[0], cells[1]);

        Assert.Equal(1, puzzle.Value);
        Assert.All(cells, c => Assert.False(c.enabled));
    }

    [Fact]
    public void Sh5PasswordAppendsClearsOnResetOrWrongAndSolves()
    {
        Sh5Password puzzle = null;
        Button[] letters = null;
        Button accept = null, reset = null;
        // The password "13" means letters 1 and 3, pressed in that order, then accept.
        LoadRoom(room => With(puzzle = Puzzle<Sh5Password>(room, "_password", "13", "_soundPress", Sound(room, "press"), "_soundReset", Sound(room, "reset"),
                "_soundWrongCode", Sound(room, "wrong"), "_soundAccept", Sound(room, "accept")),
            "_buttons", letters = Buttons(Body(puzzle), 4, ButtonType.Toggle), "_accept", accept = Btn(Body(puzzle), "Accept", Vector3.right), "_reset", reset = Btn(Body(puzzle), "Reset", -Vector3.right)));
        Open(puzzle);

        // Letters 3 then 1 is the right set in the wrong order, so accept counts as wrong and
        // toggles every letter back to 0.
        Press(letters[3], letters[1], accept);
        Assert.All(letters, b => Assert.Equal(0, b.Value));
        // Each letter press plays the press sound, six in all; reset clears the entry, then 1 and
        // 3 are accepted, and the value only rises to 1 after a delay.
        Press(letters[2], letters[2], reset, letters[1], letters[3], accept);
        Assert.Equal(0, puzzle.Value);
        Host.Run(0.5f);

        Assert.Equal((1, 6, 1, 1, 1), (puzzle.Value, Played("press"), Played("reset"), Played("accept"), Played("wrong")));
    }

    [Fact]
    public void W15PiecesSnapOntoFreeMatchingGoalsElseGoBack()
    {
        W15Puzzle puzzle = null;
        PuzzleElement[] pieces = null, goals = null;
        LoadRoom(room =>
        {
            puzzle = Puzzle<W15Puzzle>(room, "_placed", Sound(room, "placed"), "_notFit", Sound(room, "notfit"));
            // Pieces sit below y = 0 and get a DragAndDrop with priority 10; goals sit above and
            // get none. GB is the one goal in group B.
            PuzzleElement Element(string name, float x, float y, PuzzleElement.Group group, int uid)
            {
                GameObject go = Add<BoxCollider2D>(Body(puzzle), name, new Vector3(x, y)).gameObject;
                go.AddComponent<SpriteRenderer>();
                if (y < 0) With(go.AddComponent<Abandoned.Cola.DragAndDrop>(), "_priority", 10);
                return With(go.AddComponent<PuzzleElement>(), "_group", group, "_uid", uid);
            }
            pieces = new[] { Element("P1", -4, -3, PuzzleElement.Group.A, 1), Element("P2", -2, -3, PuzzleElement.Group.A, 2) };
            goals = new[] { Element("G1", -2, 2, PuzzleElement.Group.A, 1), Element("G2", 0, 2, PuzzleElement.Group.A, 2), Element("GB", 2, 2, PuzzleElement.Group.B, 1) };
            With(puzzle, "_elements", pieces, "_goals", goals);
        });
        Open(puzzle);
        // Presses on the piece, moves to a point just off the goal's centre, releases and runs one
        // frame; while held the piece's sorting order is 105.
        void Drag(int piece, int goal)
        {
            Down(pieces[piece].transform.position);
            Assert.Equal(105, pieces[piece].GetComponent<SpriteRenderer>().sortingOrder);
            Down(goals[goal].transform.position + new Vector3(0.2f, 0.1f));
            Input.SetButton(0, false);
            Host.Frame();
        }

        // GB is in group B, so the group A piece goes back to its start at (-4, -3).
        Drag(0, 2);
        Near(new Vector3(-4, -3), pieces[0].transform.position);
        // G2 takes piece 0 though their uids differ, snapping it to the goal's centre and setting
        // its sorting order to 100.
        Drag(0, 1);
        Near(goals[1].transform.position, pieces[0].transform.position);
        Assert.Equal(100, pieces[0].GetComponent<SpriteRenderer>().sortingOrder);
        // G2 is taken, so piece 1 goes back to (-2, -3).
        Drag(1, 1);
        Near(new Vector3(-2, -3), pieces[1].transform.position);
        // Moving piece 0 on to G1 frees G2.
        Drag(0, 0);
        Assert.Equal((null, 0), (goals[1].Other, puzzle.Value));
        Drag(1, 1);

        // With both pieces placed the value is 1, after three placed sounds and two not-fit
        // sounds.
        Assert.Equal((1, goals[1], 3, 2), (puzzle.Value, pieces[1].Other, Played("placed"), Played("notfit")));
    }

    [Fact]
    public void LiftShowsTheFirstFloorPressedAndOpensOntoItsTransition()
    {
        Lift lift = null;
        Button[] floors = null;
        Sprite[] numbers = Sprites(10);
        Transition[] exits = null;
        ButtonActivator panel = null;
        SpriteRenderer left = null, right = null;
        LoadRoom(room =>
        {
            // Floors are shown as two digits on the left and right renderers: floor 3 reads 0 and
            // 3, floor 12 reads 1 and 2.
            lift = Puzzle<Lift>(room, "_floors", new[] { 3, 12 }, "_displayNumbers", numbers, "_soundMove", Sound(room, "move"),
                "_displayLeft", left = Add<SpriteRenderer>(room, "Left"), "_displayRight", right = Add<SpriteRenderer>(room, "Right"));
            // Each exit is an Instant transition under its own Exits child, one to Hall and one to
            // Study, listed in the same order as the floors.
            exits = new[] { "Hall", "Study" }.Select(to => With(Add<BoxCollider2D>(Child(room, "Exits" + to).transform, to, new Vector3(7, 4)).gameObject.AddComponent<Transition>(),
                "destination", to, "kind", TransitionType.Instant)).ToArray();
            panel = With(Add<BoxCollider2D>(room, "Panel", new Vector3(6, -4)).gameObject.AddComponent<ButtonActivator>(), "_target", lift.gameObject, "_kind", ButtonActivator.ActivationType.Activate);
            var doors = Skeleton(Child(room, "Doors"), 0.5f, "closed", "opening");
            With(lift, "_buttons", floors = Buttons(Body(lift), 2), "_transitions", exits, "_doors", With(doors.gameObject.AddComponent<LiftDoors>(), "_animation", doors, "_panel", panel));
        });
        Sprite[] Display() => new[] { left.sprite, right.sprite };
        // Pressing the panel activates the lift, which shows floor 3 after 0.6 s.
        Press(panel);
        Host.Run(0.6f);
        Assert.Equal(new[] { numbers[0], numbers[3] }, Display());

        // Only the first press counts, choosing floor 12; the display stays on 03 until between
        // 1.8 and 2.5 s, then the doors play opening with the panel disabled while the location is
        // still Hall.
        Press(floors[1], floors[0]);
        Host.Run(1.8f);
        Assert.Equal(new[] { numbers[0], numbers[3] }, Display());
        Host.Run(0.7f);
        Assert.Equal(new[] { numbers[1], numbers[2] }, Display());
        Assert.All(exits, e => Assert.False(e.gameObject.activeSelf));
        Assert.Equal(("opening", false, "Hall"), (Playing(panel.transform.parent.Find("Doors")), panel.enabled, Scene.Map.LocationName));
        Host.Run(0.6f);

        // 0.6 s later the lift has closed and the location is Study, the exit listed with floor
        // 12.
        Assert.Equal((false, "Study"), (lift.gameObject.activeSelf, Scene.Map.LocationName));
    }

    /// <summary>
    /// The left door follows map and lamps, the right door key and password; a door opens only when
    /// both its values are exactly 1, so 0.99 keeps the left one shut.
    /// </summary>
    [Theory]
    [InlineData(1, 1, 0, 1, true, false)]
    [InlineData(0.99, 1, 1, 1, false, true)]
    public void LockerDoorsOpenWhenBothTheirValuesAreExactlyOne(double map, double lamps, double key, double password, bool left, bool right)
    {
        GameObject[] doors = null;
        LoadRoom(room =>
        {
            // Even indices are the closed doors, created active; odd ones are the opened doors,
            // created inactive.
            doors = new[] { "LeftClosed", "LeftOpened", "RightClosed", "RightOpened" }.Select((n, i) => Add<Transform>(room, n, active: i % 2 == 0).gameObject).ToArray();
            With(Add<LockerDoors>(room, "Locker"), "_leftDoorClosed", doors[0], "_leftDoorOpened", doors[1], "_rightDoorClosed", doors[2], "_rightDoorOpened", doors[3],
                "_map", Val(room, "Map", map), "_lamps", Val(room, "Lamps", lamps), "_key", Val(room, "Key", key), "_password", Val(room, "Password", password));
        });
        // One frame lets the locker read its values and swap the doors.
        Host.Frame();

        Assert.Equal(new[] { !left, left, !right, right }, doors.Select(d => d.activeSelf));
    }

    [Fact]
    public void Rf3LedLightPlaysItsGoodAndWrongGradients()
    {
        Rf3LedLight led = null;
        // Good runs the black to green gradient and Bad the black to red one; halfway through
        // green is partial, and after 1.1 s each ends on its last colour.
        LoadRoom(room => led = With(Add<SpriteRenderer>(room, "Led").gameObject.AddComponent<Rf3LedLight>(), "_good", Gradient(Color.black, Color.green), "_wrong", Gradient(Color.black, Color.red)));

        led.Good();
        Host.Run(0.5f);
        Assert.InRange(Shown(led).g, 0.1f, 0.9f);
        Host.Run(0.6f);
        Assert.Equal(Color.green, Shown(led));
        led.Bad();
        Host.Run(1.1f);

        Assert.Equal(Color.red, Shown(led));
    }
}
