/*
 * Serializable tween timing: a start delay, a duration and a DOTween ease curve.
 */
using DG.Tweening;
using UnityEngine.Serialization;

namespace Abandoned
{
    [System.Serializable]
    public class AnimationEasedSettings
    {
        public float Delay = 0;
        public float Duration = 1f;

        public Ease Ease = Ease.InSine;
    }
}
