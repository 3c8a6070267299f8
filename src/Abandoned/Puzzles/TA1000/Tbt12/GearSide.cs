/*
 * Flipbook that advances a frame counter at 8 frames per second and shows the matching sprite,
 * wrapping with modulo; _frames must not be empty.
 */
using UnityEngine;

namespace Abandoned.Puzzles.TA1000.Tbt12
{
    public class GearSide : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] _frames;

        private SpriteRenderer _renderer;

        private float _frame = 0;

        private void Awake()
        {
            _renderer = GetComponent<SpriteRenderer>();
        }

        private void Update()
        {
            _frame += Time.deltaTime * 8;
            
            _renderer.sprite = _frames[Mathf.FloorToInt(_frame) % _frames.Length];
        }
    }
}
