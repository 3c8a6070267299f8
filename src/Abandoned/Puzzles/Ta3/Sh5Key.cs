/*
 * Fullscreen panel solved by placing a key. Once _key.Value exceeds 0.9, it tints the key white,
 * plays the insert sound, and calls OnSolved after _solvedDelay.
 */
using DG.Tweening;
using Abandoned.Cola;
using UnityEngine;
using UnityEngine.Serialization;

namespace Abandoned.Puzzles.Ta3
{
    public class Sh5Key : PuzzleFullscreen
    {
        [SerializeField]
        [FormerlySerializedAs("_value")]
        private AbstractValue _key;
        
        /// <summary>
        /// Not reset in OnEnable, so a reopened panel does not solve a second time.
        /// </summary>
        private bool _solved;
        
        [SerializeField] 
        private float _solvedDelay = 0.5f;

        [Header("Sounds")]
        [SerializeField]
        private AudioSource _soundInsert;

        private void OnEnable() {
            OnOpen();
        }

        private void Update() {
            if (!_solved) {
                if (_key.Value > 0.9f) {
                    Solved();
                }
            }
            // Tick runs even after solving, so the overlay can still close the panel.
            Tick();
        }

        private void Solved() {
            _solved = true;
            _key.GetComponent<SpriteRenderer>().DOColor(Color.white, 0.25f);
            DOVirtual.DelayedCall(_solvedDelay, OnSolved);
            _soundInsert.Play();
        }
    }
}
