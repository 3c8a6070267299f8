/*
 * These tests check small scene helpers, each on a fresh object: the global context's back event
 * with its escape pause, a skeleton loader and a sprite helper that load a registered resource
 * while enabled and release it when disabled, mesh renderer sorting, and the lookup of perfocard
 * sounds. Helpers with private fields are built through Inactive and set by reflection before they
 * are first enabled.
 */
using System;
using Abandoned;
using Abandoned.Ta3;
using FenleZo;
using FenleZo.Abandoned.Controllers;
using Spine.Unity;
using UnityEngine;
using Xunit;
using static Example.ChapterScene;

namespace Tests
{
    public class SceneHelperTests : SceneTest
    {
        /// <summary>An inactive object with the components, so that fields are set before it is enabled, as in a scene.</summary>
        private static GameObject Inactive(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (Type type in components) go.AddComponent(type);
            return go;
        }

        [Fact]
        public void EscapeFiresOnBackThenIsIgnoredForHalfASecond()
        {
            var context = new GameObject("Global").AddComponent<GlobalContext>();
            int backs = 0;
            // Counts each back event the context raises.
            context.OnBack.AddListener(() => backs++);
            // One escape is a frame with the key down and a frame with it up.
            void Escape()
            {
                Input.SetKey(KeyCode.Escape, true);
                Host.Frame();
                Input.SetKey(KeyCode.Escape, false);
                Host.Frame();
            }

            // The first escape counts; the one about 0.3 s later falls inside the half-second
            // pause and is ignored; the one at about 0.6 s counts again.
            Escape();
            Assert.Equal(1, backs);
            Host.Run(0.3f);
            Escape();
            Assert.Equal(1, backs);
            Host.Run(0.3f);
            Escape();
            Assert.Equal(2, backs);
        }

        [Fact]
        public void SkeletonLoaderLoadsTheSkeletonWhileEnabled()
        {
            var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            data.SetAnimation("idle", 1);
            // Registered under the path that the loader's "_path" field names.
            Resources.Register("Spine/cat", data);
            GameObject go = Inactive("Cat", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(SkeletonLoader));
            var animation = go.GetComponent<SkeletonAnimation>();
            animation.AnimationName = "idle";
            var loader = go.GetComponent<SkeletonLoader>();
            Set(loader, "_animation", animation);
            Set(loader, "_path", "Spine/cat");
            Set(loader, "_meshrenderer", go.GetComponent<MeshRenderer>());

            // Enabling assigns the data, starts "idle" on track 0 and uses the first atlas
            // material for the renderer.
            go.SetActive(true);
            Assert.Same(data, animation.skeletonDataAsset);
            Assert.Equal("idle", animation.AnimationState.GetCurrent(0).Animation.Name);
            Assert.Same(data.atlasAssets[0].materials[0], go.GetComponent<MeshRenderer>().sharedMaterial);

            // Disabling clears the skeleton data and leaves the renderer with no materials.
            go.SetActive(false);
            Assert.Null(animation.skeletonDataAsset);
            Assert.Empty(go.GetComponent<MeshRenderer>().sharedMaterials);
        }

        [Fact]
        public void SpriteHelperShowsItsTextureAtTheReferenceWidthWhileEnabled()
        {
            // A 1024 by 512 texture, registered under the path the helper is given.
            var texture = new Texture2D(1024, 512);
            Resources.Register("Backgrounds/hall", texture);
            GameObject go = Inactive("Back", typeof(SpriteRenderer), typeof(SpriteHelper));
            go.GetComponent<SpriteHelper>().resourcePath = "Backgrounds/hall";

            go.SetActive(true);
            Assert.Same(texture, go.GetComponent<SpriteRenderer>().sprite.texture);
            // The scale is pinned to this exact value.
            Assert.Equal(Vector3.one * 2.165527f * 2, go.transform.localScale);
            // Disabling drops the sprite.
            go.SetActive(false);
            Assert.Null(go.GetComponent<SpriteRenderer>().sprite);
        }

        [Fact]
        public void MeshRendererSortingAppliesTheLayerAndOrderOnEnable()
        {
            // The test adds no MeshRenderer itself, yet reads one after enabling, with the layer
            // and order that were set while the object was inactive.
            GameObject go = Inactive("Mesh", typeof(MeshRendererSorting));
            var sorting = go.GetComponent<MeshRendererSorting>();
            sorting.sortingLayerName = "Front";
            sorting.sortingOrder = 5;
            go.SetActive(true);
            Assert.Equal(("Front", 5), (go.GetComponent<MeshRenderer>().sortingLayerName, go.GetComponent<MeshRenderer>().sortingOrder));
        }

        [Fact]
        public void PerfocardSoundsGivesTheClipOfATableById()
        {
            var sounds = ScriptableObject.CreateInstance<PerfocardSounds>();
            sounds.mboxSounds = new[] { Clip("m0"), Clip("m1") };
            sounds.pianoSounds = new[] { Clip("p0") };
            // Each type reads its own table by index: MBOX 1 gives "m1" and PIANO 0 gives "p0".
            Assert.Equal(("m1", "p0"), (sounds.GetSound(PerfocardSounds.SoundType.MBOX, 1).name, sounds.GetSound(PerfocardSounds.SoundType.PIANO, 0).name));
            // A type value outside the two listed gives null.
            Assert.Null(sounds.GetSound((PerfocardSounds.SoundType)2, 0));
            // An index past the end of the table is not checked and throws.
            Assert.Throws<IndexOutOfRangeException>(() => sounds.GetSound(PerfocardSounds.SoundType.PIANO, 1));
        }
    }
}
