using Spine.Unity;
using UnityEngine;

namespace Faces {
    /// <summary>
    /// The walker's skeleton: loops the walk animation facing the walking side, or the idle one.
    /// </summary>
    public class WalkerSkin : MonoBehaviour {
        [SpineAnimation]
        [SerializeField]
        private string _walk = "walk";

        [SpineAnimation]
        [SerializeField]
        private string _idle = "idle";

        private SkeletonAnimation _skeleton;
        private string _current;

        private void Awake() {
            _skeleton = GetComponent<SkeletonAnimation>();
        }

        public void WalkRight() {
            Face(1f);
            Play(_walk);
        }

        public void WalkLeft() {
            Face(-1f);
            Play(_walk);
        }

        public void Idle() {
            Play(_idle);
        }

        /// <summary>
        /// Mirrors the skeleton: 1 faces right, -1 left.
        /// </summary>
        private void Face(float side) {
            _skeleton.skeleton.ScaleX = side;
        }

        /// <summary>
        /// An animation already playing is not restarted.
        /// </summary>
        private void Play(string animation) {
            if (_current == animation) {
                return;
            }

            _current = animation;
            _skeleton.AnimationState.SetAnimation(0, animation, true);
        }
    }
}
