/*
 * Value source that reads 1 when every listed Spine skeleton is playing its expected animation,
 * and 0 otherwise. It is recomputed every frame, so any value set from outside is replaced on the
 * next Update.
 */
using Abandoned;
using Abandoned.Cola;
using Abandoned.Cola.Components;
using Spine.Unity;
using UnityEngine;

namespace FenleZo.Abandoned.Controllers
{
    public class AnimationNameChecker : AbstractValue
    {
        public override double Value
        {
            get => value;
            set => this.value = value;
        }

        public double value;

        [System.Serializable]
        public struct SkeletonAnimationName
        {
            public SkeletonAnimation skeletonAnimation;
            public string animationName;
        }

        public SkeletonAnimationName[] animations;
        
        private void Start()
        {
        }

        private void Update()
        {
            CheckAnimations();
        }

        private void CheckAnimations()
        {
            var allMatch = true;
            for (int i = 0; i < animations.Length; i++)
            {
                // Entries with no skeleton assigned are skipped. An empty or all-null array
                // therefore yields 1.
                if (animations[i].skeletonAnimation != null && animations[i].skeletonAnimation.AnimationName != animations[i].animationName)
                {
                    allMatch = false;
                }
            }

            value = allMatch ? 1 : 0;
        }
    }
}
