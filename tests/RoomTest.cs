/*
 * Base for tests that build their objects inside the chapter scene's first room and drive them
 * through the frame loop. LoadRoom hands the build callback that room's transform while the scene
 * loads and keeps the resulting ChapterScene for Resolve and Played. The helpers make named
 * children with components, set serialized fields by name, and build Cola buttons, sounds,
 * skeletons and closed full-screen puzzles. Press and the Near checks then click objects and
 * compare results within tolerances.
 */
using System;
using System.Linq;
using Abandoned.Cola.Enums;
using Abandoned.Puzzles.Ta3;
using Example;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Button = Abandoned.Cola.Button;

namespace Tests;

/// <summary>Builds a test's objects in the chapter scene's first room, which the start shows, and clicks them.</summary>
public abstract class RoomTest : SceneTest
{
    protected ChapterScene Scene;

    /// <summary>
    /// Scene is assigned only after Load has run the callback and 0.5 seconds of frames, so Resolve
    /// and Played need LoadRoom first.
    /// </summary>
    protected void LoadRoom(Action<Transform> build) => Scene = Load(s => build(s.Rooms[0].transform));

    protected T Resolve<T>() => Scene.Context.Container.Resolve<T>();

    protected static GameObject Child(Transform parent, string name, Vector3 at = default) => ChapterScene.Child(parent, name, at);

    protected static T Add<T>(Transform parent, string name, Vector3 at = default, bool active = true) where T : Component
    {
        GameObject go = Child(parent, name, at);
        go.SetActive(active);
        // An existing component is reused, so Add<Transform> returns the child's own transform
        // rather than adding a second one.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>Sets serialized fields as the scene file does: name, value, name, value...</summary>
    protected static T With<T>(T target, params object[] fields)
    {
        // Pairs are read two at a time, so ("kind", Push, "_value", 0.0) makes two Set calls; an
        // odd count throws on the missing value.
        for (int i = 0; i < fields.Length; i += 2) ChapterScene.Set(target, (string)fields[i], fields[i + 1]);
        return target;
    }

    /// <summary>A Cola.Button one unit wide with its sprite; priority 10 puts it above the puzzle overlays.</summary>
    protected static Button Btn(Transform parent, string name, Vector3 at, ButtonType kind = ButtonType.Click, int priority = 10)
    {
        Add<BoxCollider2D>(parent, name, at).gameObject.AddComponent<SpriteRenderer>();
        // Find looks the child up by name, so the name should be unique among the parent's
        // children.
        return With(parent.Find(name).gameObject.AddComponent<Button>(), "kind", kind, "_priority", priority);
    }

    /// <summary>
    /// B0 sits at x = -5 and each next button one unit to the right, all at y = -2.
    /// </summary>
    protected static Button[] Buttons(Transform parent, int count, ButtonType kind = ButtonType.Click) =>
        Enumerable.Range(0, count).Select(i => Btn(parent, "B" + i, new Vector3(i - 5, -2), kind)).ToArray();

    /// <summary>A stored value: a Push button with nothing to click.</summary>
    protected static Button Val(Transform parent, string name, double value = 0) => With(Add<Button>(parent, name), "kind", ButtonType.Push, "_value", value);

    protected static AudioSource Sound(Transform parent, string name)
    {
        var source = Add<AudioSource>(parent, name);
        source.clip = ChapterScene.Clip(name);
        return source;
    }

    /// <summary>
    /// Throws if room 0 has no child with that name or it has no AudioSource.
    /// </summary>
    protected int Played(string roomSound) => Scene.Rooms[0].transform.Find(roomSound).GetComponent<AudioSource>().PlayCount;

    /// <summary>A skeleton with the named animations, each lasting the given seconds.</summary>
    protected static SkeletonAnimation Skeleton(GameObject go, float seconds, params string[] animations)
    {
        var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        // Every animation gets the same duration.
        foreach (string name in animations) data.SetAnimation(name, seconds);
        var skeleton = go.AddComponent<SkeletonAnimation>();
        skeleton.skeletonDataAsset = data;
        return skeleton;
    }

    protected static string Playing(Component c) => c.GetComponent<SkeletonAnimation>().AnimationName;

    protected static Color Shown(Component c) => c.GetComponent<SpriteRenderer>().color;

    protected static Gradient Gradient(Color from, Color to)
    {
        var gradient = new Gradient();
        gradient.SetKeys(new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) }, new[] { new GradientAlphaKey(from.a, 0), new GradientAlphaKey(to.a, 1) });
        return gradient;
    }

    /// <summary>
    /// Each sprite is a new 8x8 texture with its pivot at the corner.
    /// </summary>
    protected static Sprite[] Sprites(int count) => Enumerable.Range(0, count).Select(i => Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero)).ToArray();

    /// <summary>
    /// Clicks each target's world position in order, one pressed frame and one released frame each.
    /// </summary>
    protected void Press(params Component[] targets) => Press(targets.Select(t => t.transform.position).ToArray());

    protected static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

    protected static void Near(Color expected, Color actual)
    {
        Color d = expected - actual;
        // The summed channel differences must stay below 0.02, so 0.01 off in both red and green
        // already fails.
        Assert.True(Mathf.Abs(d.r) + Mathf.Abs(d.g) + Mathf.Abs(d.b) + Mathf.Abs(d.a) < 0.02f, $"{expected} != {actual}");
    }

    /// <summary>A closed full-screen puzzle with its body and its overlay, a click button over the screen below the puzzle's own.</summary>
    protected static T Puzzle<T>(Transform room, params object[] fields) where T : PuzzleFullscreen
    {
        // Created inactive, so the puzzle stays closed until Open activates it.
        GameObject go = Add<Transform>(room, typeof(T).Name, active: false).gameObject;
        // Priority 0 keeps this 18 by 10 overlay below room buttons, which default to 10.
        Btn(go.transform, "Overlay", Vector3.zero, ButtonType.Click, 0).GetComponent<BoxCollider2D>().size = new Vector2(18, 10);
        T puzzle = With(go.AddComponent<T>(), "_body", Child(go.transform, "Body").transform, "_overlay", go.transform.Find("Overlay").GetComponent<SpriteRenderer>());
        // The caller's fields are set last, so they can override the wired _body or _overlay.
        return With(puzzle, fields);
    }

    protected static Transform Body(Component puzzle) => puzzle.transform.Find("Body");

    /// <summary>Shows the puzzle and lets it slide in.</summary>
    protected static void Open(Component puzzle)
    {
        puzzle.gameObject.SetActive(true);
        // 0.6 seconds of frames give the slide-in time to finish.
        Host.Run(0.6f);
    }
}
