using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Abandoned.Ui
{
    /// <summary>
    /// Should be attached to a UI image with a black color to play teleportation animation
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class TeleportationAnimation : MonoBehaviour
    {
        private Image image = null;

        [SerializeField] private float duration = 1f;
        [SerializeField] private float delay = 0.5f;
        [SerializeField] private AnimationCurve ease = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        /// <summary>
        /// true if the animation is playing
        /// </summary>
        public bool IsTranslating => DOTween.IsTweening(image);
        /// <summary>
        /// The configured delay in seconds for the animation
        /// </summary>
        public float Delay => delay;
        /// <summary>
        /// Will tell how long the translation will take once it starts playing
        /// </summary>
        public float Duration => duration;

        private void Start()
        {
            // Set in Start, so Play and IsTranslating must not be called before this object's
            // Start has run.
            this.image = GetComponent<Image>();
        }

        private void OnComplete()
        {
        }

        /// <summary>
        /// Plays the animation
        /// </summary>
        public void Play()
        {
            // Fades from the image's current alpha to fully opaque; the tween targets the image,
            // which is what IsTranslating checks.
            image.DOFade(1f, duration).SetEase(ease).OnComplete(OnComplete);
        }
    }
}
