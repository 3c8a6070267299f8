// Stand-in for the Spine engine components (namespace Spine.Unity): a plain stand-in; no mesh is built, animations only keep time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimationAttribute : Attribute
    {
    }

    public class AtlasAssetBase : ScriptableObject
    {
        public Material[] materials = { new Material(Shader.Find("Spine/Skeleton")) };
    }

    /// <summary>The skeleton's animations; the host sets each one's duration with SetAnimation.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = { CreateInstance<AtlasAssetBase>() };
        private readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();

        public void SetAnimation(string name, float duration) => _animations[name] = new Animation(name, duration);

        public Animation FindAnimation(string name) =>
            name != null && _animations.TryGetValue(name, out var animation) ? animation : null;
    }

    /// <summary>Plays its data asset's animations; Update moves the state on by Time.deltaTime.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public bool loop = true;
        [SerializeField] private string _animationName;
        [NonSerialized] private AnimationState _state;
        [NonSerialized] private Skeleton _skeleton;

        public AnimationState state =>
            _state ?? (_state = new AnimationState(n => skeletonDataAsset != null ? skeletonDataAsset.FindAnimation(n) : null));

        public AnimationState AnimationState => state;

        public Skeleton skeleton => _skeleton ?? (_skeleton = new Skeleton());

        /// <summary>The animation on track 0; setting it plays that animation (looping while loop is set).</summary>
        public string AnimationName
        {
            get => state.GetCurrent(0)?.Animation.Name ?? _animationName;
            set
            {
                _animationName = value;
                if (skeletonDataAsset == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTracks();
                }
                else if (state.GetCurrent(0)?.Animation.Name != value)
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        /// <summary>Starts AnimationName; without overwrite, only when nothing plays yet.</summary>
        public void Initialize(bool overwrite)
        {
            if (!overwrite && state.GetCurrent(0) != null)
            {
                return;
            }
            state.ClearTracks();
            if (skeletonDataAsset == null)
            {
                return;
            }
            // Its renderer draws with the atlas materials.
            var renderer = GetComponent<MeshRenderer>();
            if (renderer != null && skeletonDataAsset.atlasAssets.Length > 0)
            {
                renderer.sharedMaterial = skeletonDataAsset.atlasAssets[0].materials[0];
            }
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
            }
        }

        private void Awake() => Initialize(false);

        private void Update() => state.Update(Time.deltaTime);
    }
}
