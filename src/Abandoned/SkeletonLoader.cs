/*
 * Loads a Spine skeleton from Resources only while the object is enabled and releases it on
 * disable. This keeps the skeleton data out of memory while the object is inactive.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.Serialization;

namespace Abandoned
{
    
    public class SkeletonLoader : MonoBehaviour
    {
        [SerializeField]
        private SkeletonAnimation _animation;

        [SerializeField]
        private string _path;

        [SerializeField]
        private MeshRenderer _meshrenderer;

        private void OnEnable()
        {
            _animation.skeletonDataAsset = Resources.Load<SkeletonDataAsset>(_path);
            // Passing true makes the animation rebuild from the newly assigned data asset.
            _animation.Initialize(true);
        }

        private void OnDisable()
        {
            Resources.UnloadAsset(_animation.skeletonDataAsset);
            _animation.skeletonDataAsset = null;
            _animation.Initialize(false);
            // Emptying the renderer's materials drops its references to the unloaded skeleton's
            // atlas materials.
            _meshrenderer.materials = new Material[0];
        }
    }
}
