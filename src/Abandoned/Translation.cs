/*
 * Moves the camera between locations of the Map on the same object with DOTween. Directional moves
 * slide the camera over duration with ease, while teleports play the injected animation and move
 * the camera after its delay. Tween completion runs Swap, which promotes next to current and hides
 * the previous location; isTranslating refuses new moves until then. Instant sets a location with
 * no tween.
 */
using Abandoned.Audio;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Abandoned
{
	[RequireComponent(typeof(Map))]
	public class Translation : MonoBehaviour
    {
        [Inject]
        private Ui.TeleportationAnimation teleportationAnimation;
        
        [Inject]
        private Camera camera;
        
        private Location next;
        private Location current;
        private Location previous;
        
        private bool isTranslating;
        
        [SerializeField]
        private Ease ease = Ease.InCubic;
        
        [SerializeField]
        private float duration = 0.3f;
        
        /// <summary>
        /// Puts the camera 5 units behind the location on z.
        /// </summary>
        private Vector3 cameraOffset = new Vector3(0, 0, -5f);

        /// <summary>
        /// Gives (0, 0) before any location is set.
        /// </summary>
        public Structs.Coordinate Coordinate
        {
            get
            {
                if (current != null)
                {
                    return current.coordinate;
                }

                return new Structs.Coordinate(0, 0);
            }
        }
        
        /// <summary>
        /// Must run before To, which reads current.transform.
        /// </summary>
        public void Instant(Location target)
        {
            current = target;
            current.gameObject.SetActive(true);
            camera.transform.position = target.transform.position + cameraOffset;
            AudioManager.Music(current.Music);
        }

        public void To(Transition from, string destination, TransitionType transition)
        {
            // Transitions that are not children of the current location are ignored, so a hidden
            // or neighbouring location cannot start a move.
            if (isTranslating || teleportationAnimation.IsTranslating || !from.transform.IsChildOf(current.transform))
            {
                return;
            }
            
            Location to = null;
            switch (transition)
            {
                case TransitionType.None:
                    // None logs a request to set the transition type and moves nothing.
                    Debug.Log("Тип перемещения не указан! Задай тип перемещения.");
                    return;
                case TransitionType.Teleportation:
                    to = Engine.Map.GetLocation(destination);
                    if (to != null)
                    {
                        isTranslating = true;
                        // Простой способ показать позади камеры соседний объект
                        to.gameObject.SetActive(true);
                        next = to.GetComponent<Location>();
                        teleportationAnimation.Play();
                        AudioManager.Play(AudioRepository.Get(from.Audio));
                        // A 0.01-second tween started after the animation's Delay makes the camera
                        // cut to the target then, and its completion runs Swap.
                        camera.transform.DOMove(to.transform.position + cameraOffset, 0.01f).SetDelay(teleportationAnimation.Delay).OnComplete(Swap);
                        // Установить позицию камеры исходя из позиции следующего объекта
                    }
                    return;
                default:
                    // The directional kinds and Back look up a grid neighbour.
                    to = Engine.Map.GetLocation(from, transition);
                    break;
            }
            
            if (to != null)
            {
                isTranslating = true;
                next = to.GetComponent<Location>();

                // Activated before the tween so the target is visible during the slide; both
                // locations stay active until Swap.
                to.gameObject.SetActive(true);
                
                AudioManager.Play(AudioRepository.Get(from.Audio));
                camera.transform.DOMove(to.transform.position + cameraOffset, duration).SetEase(ease).OnComplete(Swap);
            }
        }

        private void Swap()
        {
            isTranslating = false;
            
            previous = current;
            current = next;

            // Music changes only when the move completes, not when it starts.
            AudioManager.Music(current.Music);
            
            if (previous != null)
            {
                previous.gameObject.SetActive(false);
            }
        }
	}
}
