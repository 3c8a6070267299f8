/*
 * Turns each press of the attached button into a step to the next sprite in _maps, with a
 * fade-out, a sprite swap and a fade-in; Index exposes the step for Sh5Map to compare.
 */
using DG.Tweening;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3
{
    public class Sh5MapCell : MonoBehaviour
    {
        private SpriteRenderer _renderer;
        [SerializeField] private Sprite[] _maps;
        private Cola.Button _button;
        public int Index { get; private set; }
        private AudioSource _sound;

        public void SetSound(AudioSource sound)
        {
            _sound = sound;
        }

        private void Start()
        {
            _renderer = GetComponent<SpriteRenderer>();
            _button = GetComponent<Cola.Button>();
            _renderer.sprite = _maps[0];
            Index = 0;
        }
        
        private void Update()
        {
            // Presses are ignored while either fade runs, and a press counts once Value passes
            // 0.5.
            if (DOTween.IsTweening(_renderer) ||
                !(_button.Value > 0.5)) return;
            
            // Index moves at once, before the swap; with three sprites it wraps from 2 to 0.
            Index = (Index + 1) % _maps.Length; 
            _renderer.DOColor(Color.clear, 0.2f).OnComplete(Switch);
            _button.Value = 0;
            _sound.Play();
        }

        private void Switch()
        {
            _renderer.sprite = _maps[Index];
            _renderer.DOColor(Color.white, 0.1f);
        }
        
    }
}
