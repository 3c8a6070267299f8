/*
 * Plays one randomly chosen Spine animation, looping, a tenth of a second after each enable.
 */
using Spine.Unity;
using DG.Tweening;
using UnityEngine;

namespace Abandoned.Cola.Components
{
    public class RandomAnimationState : MonoBehaviour
    {
        SkeletonAnimation _skeleton = null;
        [SpineAnimation]
        [SerializeField]
        string[] _animations;

        void Awake()
        {
            _skeleton = GetComponent<SkeletonAnimation>();
        }
        void OnEnable()
        {
            // The final true makes DOTween count the delay in unscaled time, so a zero timeScale
            // does not hold it back.
            DOVirtual.DelayedCall(0.1f, ActuallyOnEnalbe, true);
        }

        void ActuallyOnEnalbe()
        {
            // The integer Random.Range excludes its upper bound, so every entry can be picked.
            _skeleton.AnimationState.SetAnimation(0, _animations[Random.Range(0, _animations.Length)], true);
        }
    }
}
