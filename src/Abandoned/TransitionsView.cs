/*
 * Moves the main camera between locations in three ways: Instant jumps at once, Teleport plays
 * TeleportationAnimation and then jumps after its delay, and Swap tweens the camera with the
 * configured duration and ease. Each method activates the target location first. Teleport and Swap
 * fire OnLocationSwap when the DOTween move completes, while Instant fires nothing.
 */
using Abandoned.Ui;
using DG.Tweening;
using UnityEngine;
using Zenject;
using static Abandoned.Controllers.TransitionManager;

namespace Abandoned
{
    public class TransitionsView : MonoBehaviour
    {
        [Inject]
        private TeleportationAnimation teleportationAnimation;
        [Inject]
        private new Camera camera;
        private Settings settings;

        private AbandonedSignal.OnLocationSwap onLocationSwap;

        /// <summary>
        /// Places the camera 5 units back on z from the location's origin.
        /// </summary>
        private Vector3 cameraOffset = new Vector3(0, 0, -5);

        /// <summary>
        /// Always false, as no translation state is tracked.
        /// </summary>
        public bool IsTranslating => false;

        [Inject]
        public void Constructor(Settings settings, AbandonedSignal.OnLocationSwap onLocationSwap)
        {
            this.settings = settings;
            this.onLocationSwap = onLocationSwap;
            
            // Zenject runs method injection after field injection, so Camera.main replaces the
            // injected camera.
            camera = Camera.main;
        }

        public void Instant(Location location)
        {
            camera.transform.position = location.transform.position + cameraOffset;
            location.gameObject.SetActive(true);
        }

        public void Teleport(Location location)
        {
            location.gameObject.SetActive(true);

            teleportationAnimation.Play();
            
            // A 0.01-second move delayed by teleportationAnimation.Delay gives a near-instant cut
            // after that delay.
            camera.transform.DOMove(location.transform.position + cameraOffset, 0.01f).SetDelay(teleportationAnimation.Delay)
                .OnComplete(onLocationSwap.Fire);
        }

        public void Swap(Location location)
        {
            location.gameObject.SetActive(true);

            camera.transform.DOMove(location.transform.position + cameraOffset, settings.duration).SetEase(settings.ease)
                .OnComplete(onLocationSwap.Fire);
        }
    }
}
