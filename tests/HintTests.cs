/*
 * Checks that HintManager and HintController swap highlight shaders onto sprite renderers and onto
 * a Spine skeleton's atlas material. While hints are toggled on, the _HighlightColor alpha pulses
 * on both; toggling off resets it to transparent black.
 */
using FenleZo.Abandoned.Controllers;
using FenleZo.Abandoned.Model.Managers;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HintTests : SceneTest
    {
        [Fact]
        public void HintsPulseTheHighlightOnSpritesAndSkeletonsAndClearItWhenOff()
        {
            var hints = new GameObject("Hints").AddComponent<HintManager>();
            var sprite = new GameObject("Key").AddComponent<SpriteRenderer>();
            sprite.gameObject.AddComponent<HintController>();
            var other = new GameObject("Lamp").AddComponent<SpriteRenderer>();
            other.gameObject.AddComponent<HintController>();
            var skeleton = new GameObject("Cat").AddComponent<SkeletonAnimation>();
            skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            skeleton.gameObject.AddComponent<HintController>();
            Material atlas = skeleton.skeletonDataAsset.atlasAssets[0].materials[0];
            Host.Frame();
            // After one frame each sprite has its own highlight material at render queue 3000,
            // which is why the two sprites' materials must differ.
            Assert.Equal(("Faces/SpriteHighlight", 3000), (sprite.material.shader.name, sprite.material.renderQueue));
            Assert.NotSame(sprite.material, other.material);
            Assert.Equal("Faces/Spine Highlight", atlas.shader.name);

            // Alpha runs from highlightColorMin's 0 to highlightColor's 0.6 over highlightBlinkDuration (1 s) and back.
            hints.ToggleHints();
            foreach (float alpha in new[] { 0.3f, 0.6f, 0.3f, 0f, 0.3f })
            {
                Host.Run(0.5f);
                // A precision of 1 compares after rounding to one decimal place, which allows for
                // frame timing at each 0.5 s sample.
                Assert.Equal(alpha, sprite.material.GetColor("_HighlightColor").a, 1);
                Assert.Equal(alpha, atlas.GetColor("_HighlightColor").a, 1);
            }

            hints.ToggleHints();
            // A single frame after the second toggle is enough for both materials to be cleared.
            Host.Frame();
            Assert.Equal(new Color(0, 0, 0, 0), sprite.material.GetColor("_HighlightColor"));
            Assert.Equal(new Color(0, 0, 0, 0), atlas.GetColor("_HighlightColor"));
        }
    }
}
