using Spine.Unity;
using UnityEngine;

namespace Abandoned.Cola.Components
{
    /// <summary>
    /// Keeps its skeleton on one of its animations; the saves store it by guid.
    /// </summary>
    [RequireComponent(typeof(SkeletonAnimation))]
    public class Variomator : MonoBehaviour
    {
        public UniqueId guid = new UniqueId();

        private SkeletonAnimation _skeleton;

        private SkeletonAnimation Skeleton
        {
            get
            {
                if (_skeleton == null)
                {
                    _skeleton = GetComponent<SkeletonAnimation>();
                }

                return _skeleton;
            }
        }

        public string CurrentAnimation => Skeleton.AnimationName;

        /// <summary>
        /// Loops the named animation on the first track.
        /// </summary>
        public void SetVarioState(string animation)
        {
            Skeleton.AnimationState.SetAnimation(0, animation, true);
        }
    }
}
