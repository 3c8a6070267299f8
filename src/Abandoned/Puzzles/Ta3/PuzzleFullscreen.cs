/*
 * Base class for fullscreen puzzle panels that slide in over a dark overlay and also act as a
 * saved value. Subclasses call OnOpen when enabled and Tick every frame, so a click on the overlay
 * closes the panel. They call OnSolved when their puzzle is done, which lights the LED, closes the
 * panel and fires OnPuzzleSolved. Input is blocked through BlockInputManager during the open and
 * close animations. Closing ends by deactivating the GameObject, so the next open runs the
 * subclass's OnEnable again.
 */
using System;
using DG.Tweening;
using Abandoned.Cola;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace Abandoned.Puzzles.Ta3
{
    public class PuzzleFullscreen : AbstractValue
    {
        [Header("Elements")]
        
        [SerializeField]
        private Transform _body;
        
        [SerializeField] 
        private SpriteRenderer _overlay;
        
        [SerializeField]
        private SpriteRenderer _led;

        [Header("Parametres")]
        [SerializeField]
        private Vector3 _position = new Vector3(-20, 0, 0);

        [SerializeField] 
        private float overlayAlpha = 0.4f;
        
        [SerializeField] 
        private float _duration = 0.5f;
        
        [SerializeField] 
        private Ease _easeIn = Ease.OutExpo;
        
        [SerializeField] 
        private Ease _easeOut = Ease.InExpo;

        [SerializeField] 
        private bool keepBlockInput = false;

        [Header("Common sounds")] 
        [SerializeField]
        private AudioSource _soundOpen;
        
        [SerializeField]
        private AudioSource _soundClose;

        [SerializeField] 
        private AudioSource _soundSolved;
        
        private Button _close;

        [Header("Events")]
        public UnityEvent OnPuzzleOpen;
        public UnityEvent OnPuzzleClose;
        public UnityEvent OnPuzzleSolved;

        public override double Value
        {
            // Setting Value saves it through SaveValue.Fire; OnSolved writes _realValue directly
            // and so skips that step.
            get => _realValue;
            set
            {
                _realValue = value;
                SaveValue.Fire(this);
            }
        }
        
        private double _realValue;

        protected void OnOpen() {
            BlockInputManager.Instance.AddBlock("PuzzleFullscreen open");
            // The overlay doubles as the close button. It is fetched here, so Tick needs OnOpen to
            // have run first.
            _close = _overlay.GetComponent<Button>();
            _close.Value = 0;
            if (_led != null) {
                _led.color = new Color(1, 1, 1, 0);
            }

            _overlay.color = new Color(0, 0, 0, 0);
            _overlay.DOColor(new Color(0, 0, 0, overlayAlpha), _duration * 0.9f);
            
            // The body starts off-screen at _position and slides to zero, and the input block is
            // lifted only when the slide finishes.
            _body.localPosition = _position;
            _body.DOLocalMove(Vector3.zero, _duration).SetEase(_easeIn).OnComplete(() =>
            {
                BlockInputManager.Instance.RemoveBlock("PuzzleFullscreen open");
            });
            
            if (_soundOpen != null)
            {
                _soundOpen.Play();
            }
            
            OnPuzzleOpen.Invoke();
        }

        protected void OnClose() {
            if (!keepBlockInput)
            {
                BlockInputManager.Instance.AddBlock("PuzzleFullscreen keepBlockInput");   
            }

            // Closing takes half the open time: 0.25 s with the default 0.5 s duration.
            float closeDuration = _duration * 0.5f;
            
            _overlay.DOColor(new Color(0, 0, 0, 0), closeDuration);
            _close.Value = 0;
            _body.DOLocalMove(_position, closeDuration).SetEase(_easeOut).OnComplete(() =>
            {
                if (!keepBlockInput)
                {
                    // Clears every input block, not only the one added above, unless
                    // keepBlockInput is set.
                    BlockInputManager.Instance.RemoveAllBlocks();   
                }
                gameObject.SetActive(false);
            });

            if (_soundClose)
            {
                _soundClose.Play();
            }
            
            OnPuzzleClose.Invoke();
        }

        protected void OnSolved() {
            if (_led != null) {
                _led.DOColor(Color.white, 1f);
            }
            _realValue = 1;
            // OnClose runs at 1.1 s and the event fires at 1.4 s. With the default duration the
            // slide-out ends at 1.35 s, before the event.
            DOVirtual.DelayedCall(1.4f, SolvedEvent);
            DOVirtual.DelayedCall(1.1f, OnClose);

            if (_soundSolved)
            {
                _soundSolved.Play();
            }
        }

        private void SolvedEvent()
        {
            OnPuzzleSolved.Invoke();
        }

        protected void Tick() {
            // Fires when the close button's Value is within 0.1 of 1, but not while the overlay is
            // fading, so clicks during opening or closing do nothing.
            if (Math.Abs(_close.Value - 1) < 0.1f && !DOTween.IsTweening(_overlay)) {
                OnClose();
            }
        }
    }
}
