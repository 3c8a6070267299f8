/*
 * Loads rooms built by a callback and checks the room components through simulated pointer input,
 * Host frames or timed runs, and the shared ColaDataBase of values keyed by guid. Tests cover
 * buttons and their stored values, the LoadValue signal, activators and drag-and-drop, colour,
 * shake and animation states, sound playback, and a save followed by a reload. The save test
 * rebuilds the room with the same local function on both loads, so its references point at the
 * reloaded objects.
 */
using System.Linq;
using Abandoned;
using Abandoned.Cola;
using Abandoned.Cola.Components;
using Abandoned.Cola.Enums;
using FenleZo.Abandoned.Controllers;
using FenleZo.Abandoned.Model.Managers;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Button = Abandoned.Cola.Button;
using DragAndDrop = Abandoned.Cola.DragAndDrop;
using Kind = Abandoned.Cola.Components.ButtonActivator.ActivationType;

namespace Tests;

public class ValueTests : RoomTest
{
    /// <summary>
    /// The world point where every clickable piece is placed and where the pointer presses.
    /// </summary>
    private static readonly Vector3 At = new Vector3(2, 1);

    [Fact]
    public void ClickButtonGoesToOneAndBackKeptByGuidForLoadValue()
    {
        Button bell = null, copy = null, other = null;
        LoadRoom(room => (bell, copy, other) = (Btn(room, "Bell", At), Val(room, "Copy"), Val(room, "Other", 0.5)));
        // Bell and copy share the guid "bell", so the value bell stores is what LoadValue hands to
        // copy.
        bell.guid.Value = copy.guid.Value = "bell";

        Down(At);
        Assert.Equal((1, 1), (bell.Value, Resolve<ColaDataBase>().Values["bell"]));
        // Other has no stored entry for its guid and keeps its own 0.5, while copy picks up bell's
        // stored 1.
        Resolve<AbandonedSignal.LoadValue>().Fire(copy);
        Resolve<AbandonedSignal.LoadValue>().Fire(other);
        Assert.Equal((1, 0.5), (copy.Value, other.Value));
        // After release the bell still reads 1 for one frame; the frame after that returns both it
        // and its stored value to 0.
        Input.SetButton(0, false);
        Host.Frame();
        Assert.Equal(1, bell.Value);
        Host.Frame();

        Assert.Equal((0, 0), (bell.Value, Resolve<ColaDataBase>().Values["bell"]));
    }

    [Theory]
    [InlineData(ButtonType.Push, 1, 1, 1)]
    [InlineData(ButtonType.Toggle, 1, 0, 2)]
    public void PushLatchesAndToggleFlips(ButtonType kind, double first, double second, int sounds)
    {
        Button button = null;
        // Push stays at 1 on the second press and plays its click once; Toggle flips back to 0 and
        // plays it twice.
        LoadRoom(room => button = With(Btn(room, "Switch", At, kind), "_click", Sound(room, "clack")));

        Press(At);
        Host.Run(0.1f);
        Assert.Equal(first, button.Value);
        Press(At);
        Host.Run(0.1f);

        Assert.Equal((second, sounds), (button.Value, Played("clack")));
    }

    [Theory]
    [InlineData(Kind.Activate, false, double.NaN, true)]
    [InlineData(Kind.Deactivate, true, double.NaN, false)]
    [InlineData(Kind.Toggle, true, 1, false)]
    [InlineData(Kind.Toggle, false, 0.5, false)]
    public void ButtonActivatorSwitchesTargetWhileProviderIsInside(Kind kind, bool before, double provider, bool after)
    {
        GameObject target = null;
        // A NaN provider stands for none, so the activator runs with a null provider.
        LoadRoom(room => With(Add<BoxCollider2D>(room, "Switch", At).gameObject.AddComponent<ButtonActivator>(), "_target", target = Add<Transform>(room, "Panel", active: before).gameObject,
            "_kind", kind, "_provider", double.IsNaN(provider) ? null : Val(room, "Power", provider)));

        Press(At);

        // Toggle flips the target only when the provider is inside: 1 turns an active panel off,
        // while 0.5 leaves an inactive one off.
        Assert.Equal(after, target.activeSelf);
    }

    [Fact]
    public void DragAndDropFollowsTheCursorDropsThereGoesBackAndUnlistens()
    {
        DragAndDrop piece = null;
        LoadRoom(room => piece = Add<BoxCollider2D>(room, "Piece", At).gameObject.AddComponent<DragAndDrop>());
        Vector2 dropped = default;
        int selects = 0, drops = 0;
        // The drop callback records the drop position and counts drops; the second callback counts
        // selects.
        piece.Listen(p => (dropped, drops) = (p, drops + 1), () => selects++);
        var to = new Vector3(-3, -2);

        Down(At);
        Down(to);
        // The piece follows the held pointer, and no drop is reported until the button is
        // released.
        Near(to, piece.transform.position);
        Assert.Equal(0, drops);
        Input.SetButton(0, false);
        Host.Frame();
        Near(to, dropped);
        // Reset sends the piece back to its start, and after Unlisten the last press adds no drop.
        piece.Reset();
        Near(At, piece.transform.position);
        piece.Unlisten();
        Press(At);

        Assert.Equal((2, 1), (selects, drops));
    }

    [Fact]
    public void ColorStateColoursSpriteAndOwnMaterialsFromTheProvider()
    {
        SpriteRenderer sprite = null;
        MeshRenderer mesh = null;
        // The shared material must stay white, showing that the mesh's colour goes onto its own
        // material instance.
        var shared = new Material(Shader.Find("Spine/Skeleton")) { color = Color.white };
        LoadRoom(room =>
        {
            (sprite, mesh) = (Add<SpriteRenderer>(room, "Lamp"), Add<MeshRenderer>(room, "Skeleton"));
            mesh.sharedMaterial = shared;
            foreach (Component c in new Component[] { sprite, mesh })
                With(c.gameObject.AddComponent<ColorState>(), "_provider", Val(c.transform, "Heat", 0.25), "_gradient", Gradient(Color.black, Color.red));
        });
        Host.Frame();

        // The gradient from black to red at 0.25 gives (0.25, 0, 0, 1) on both renderers.
        Assert.Equal((new Color(0.25f, 0, 0, 1), new Color(0.25f, 0, 0, 1), Color.white), (sprite.color, mesh.material.color, shared.color));
    }

    [Fact]
    public void EarthQuakeShakesOnceWhenTheProviderEntersThenDisablesItself()
    {
        Button rumble = null;
        EarthQuakeState quake = null;
        Transform house = null;
        LoadRoom(room => quake = With(Add<EarthQuakeState>(room, "Quake"), "_provider", rumble = Val(room, "Rumble"), "_target", house = Child(room, "House", Vector3.up).transform,
            "_duration", 1f, "_amplitude", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0))));
        quake.guid.Value = "quake";
        Assert.Equal(0, quake.Value);

        // Once the provider is inside, one frame sets the quake to 1, stores that under its guid,
        // and disables the component.
        rumble.Value = 1;
        Host.Frame();
        Assert.Equal((1, 1, false), (quake.Value, Resolve<ColaDataBase>().Values["quake"], quake.enabled));
        Host.Run(0.5f);
        // The amplitude curve peaks at 0.5 s, so the house, which rests at y 1, is near y 2; after
        // 1.1 s it is back at its rest position.
        Assert.Equal(2, house.localPosition.y, 1);
        Host.Run(0.6f);
        Near(Vector3.up, house.localPosition);
    }

    [Fact]
    public void RandomAnimationStateLoopsOneATenthOfASecondAfterEnable()
    {
        SkeletonAnimation bird = null;
        LoadRoom(room => With((bird = Skeleton(Add<Transform>(room, "Bird", active: false).gameObject, 1, "peck", "sing")).gameObject.AddComponent<RandomAnimationState>(),
            "_animations", new[] { "peck", "sing" }));

        // Nothing plays 0.05 s after enabling; by 0.11 s one of the listed animations is playing
        // and looping.
        bird.gameObject.SetActive(true);
        Host.Run(0.05f);
        Assert.Null(bird.AnimationState.GetCurrent(0));
        Host.Run(0.06f);

        Assert.Contains(bird.AnimationName, new[] { "peck", "sing" });
        Assert.True(bird.AnimationState.GetCurrent(0).Loop);
    }

    [Fact]
    public void SoundPlayDoesNotRestartAPlayingSoundButForcePlayDoes()
    {
        SoundPlay play = null;
        LoadRoom(room => play = Sound(room, "creak").gameObject.AddComponent<SoundPlay>());

        // A second Play while the sound is playing adds no play, while ForcePlay starts it again;
        // after 0.6 s Play starts it once more.
        play.Play();
        play.Play();
        play.ForcePlay();
        Assert.Equal(2, Played("creak"));
        Host.Run(0.6f);
        play.Play();

        Assert.Equal(3, Played("creak"));
    }

    [Fact]
    public void AnimationNameCheckerIsOneWhileEverySkeletonPlaysItsAnimation()
    {
        SkeletonAnimation door = null, lamp = null;
        AnimationNameChecker checker = null;
        LoadRoom(room =>
        {
            (door, lamp, checker) = (Skeleton(Child(room, "Door"), 1, "open"), Skeleton(Child(room, "Lamp"), 1, "on", "off"), Add<AnimationNameChecker>(room, "Checker"));
            // An entry with a null skeleton does not stop the checker from reading 1.
            checker.animations = new[] { (door, "open"), (lamp, "on"), (null, "none") }
                .Select(p => new AnimationNameChecker.SkeletonAnimationName { skeletonAnimation = p.Item1, animationName = p.Item2 }).ToArray();
        });
        door.AnimationState.SetAnimation(0, "open", true);
        lamp.AnimationState.SetAnimation(0, "on", true);
        Host.Frame();
        Assert.Equal(1, checker.Value);

        lamp.AnimationState.SetAnimation(0, "off", true);
        Host.Frame();
        Assert.Equal(0, checker.Value);
    }

    [Fact]
    public void SavesBringBackTheValueVariomatorSpriteAndActivatedTargets()
    {
        Sprite[] sprites = Sprites(2);
        Button lever = null;
        Variomator gate = null;
        MultivariantSprite window = null;
        GameObject door = null, wall = null;
        void Build(Transform room)
        {
            (lever, door, wall) = (Val(room, "Lever"), Add<Transform>(room, "Door", active: false).gameObject, Child(room, "Wall"));
            gate = Skeleton(Child(room, "Gate"), 1, "closed", "open").gameObject.AddComponent<Variomator>();
            window = Add<SpriteRenderer>(room, "Window").gameObject.AddComponent<MultivariantSprite>();
            With(window, "_variants", new[] { "day", "night" }.Select((n, i) => new MultivariantSprite.Variant { name = n, sprite = sprites[i] }).ToArray());
            (lever.guid.Value, gate.guid.Value, window.guid.Value) = ("lever", "gate", "window");
            // Each activator shows its target while the lever lies within from..to, and the null
            // target in its list is carried along.
            StateActivator Shows(GameObject target, float from, float to) => With(Add<StateActivator>(room, target.name + "On"), "_provider", lever,
                "_targets", new[] { target, null }, "_threshold", new Elbenia.Components.Threshold { from = from, to = to });
            var saves = Scene.Managers.GetComponent<SavesManager>();
            saves.saveGroups = saves.saveGroups.Append(new SavesManager.SaveGroup { saveValues = new AbstractValue[] { lever }, variomators = new[] { gate },
                multivariantSprites = new[] { window }, stateActivators = new[] { Shows(door, 0.99f, 1), Shows(wall, 0, 0.5f) } }).ToArray();
        }
        Scene = Load(s => Build((Scene = s).Rooms[0].transform));
        lever.Value = 1;
        gate.SetVarioState("open");
        window.SetMultivariantState("night");
        // "dusk" is not a variant, so the window keeps "night".
        window.SetMultivariantState("dusk");
        SavesManager.Instance.SaveProgress();

        Host.Reset();
        Scene = Load(s => Build((Scene = s).Rooms[0].transform));

        // After the reload the lever is 1 again, which shows the door (0.99..1) and hides the wall
        // (0..0.5).
        Assert.Equal((1, true, false), (lever.Value, door.activeSelf, wall.activeSelf));
        Assert.Equal(("open", "night", sprites[1]), (gate.CurrentAnimation, window.CurrentSprite, window.GetComponent<SpriteRenderer>().sprite));
    }
}
