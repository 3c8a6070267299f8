/*
 * Shows one digit as a sprite on a UI Image, fading it in when set and fading it out when cleared,
 * with a blink sequence for wrong input. Awake records the Image's authored colour and hides the
 * image. Every later fade then targets either that colour or the same colour with zero alpha.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Abandoned.Puzzles
{
    public class DigitDisplay : MonoBehaviour
    {
        [SerializeField] 
        private DigitSettings _settings;

        private Image _image;

        private int _current;

        private Color _color;

        private void Awake()
        {
            _image = GetComponent<Image>();
            // The authored colour is the fade-in target for Set and for the blinks in Wrong.
            _color = _image.color;
            var color = _color;
            color.a = 0;

            _image.color = color;
        }

        public void Set(int value)
        {
            // The modulo wraps the value onto the sprite array, so Numbers must not be empty; e.g.
            // 12 with 10 sprites shows sprite 2.
            _image.sprite = _settings.Numbers[value % _settings.Numbers.Length];
            _image.SetNativeSize();

            _image.DOColor(_color, 0.25f);
        }

        public void Clear(bool now = false)
        {
            var color = _color;
            color.a = 0;

            if (now)
            {
                // Stops a running fade-in so it cannot bring the digit back.
                _image.DOKill();
                _image.color = color;
            }
            else
            {
                _image.DOColor(color, 0.25f);
            }
        }

        public void Wrong(Sequence sequence)
        {
            var color = _color;
            color.a = 0;
            
            // Kills running fades on the image so they do not fight the blink tweens added below.
            _image.DOKill();
            
            // Three blinks: fade out at 0, 0.4 and 0.8 s and back in 0.2 s later each time. The
            // appended 0.1 s fade-out then runs from 1.2 to 1.3 s and leaves the digit hidden.
            for (int i = 0; i < 3; i++)
            {
                sequence.Insert(0.4f*i, _image.DOColor(color, 0.2f));
                sequence.Insert(0.4f*i + 0.2f, _image.DOColor(_color, 0.2f));
            }
            
            sequence.Append(_image.DOColor(color, 0.1f));
            sequence.Play();
        }
    }
}
