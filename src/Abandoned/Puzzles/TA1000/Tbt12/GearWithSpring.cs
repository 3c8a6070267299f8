/*
 * Poses a spring and its gear from a 0..1 value. Squize scales the spring's height from
 * _minimalScale at 0 to 0.9 at 1. It also slides the gear from _minimalOffset to _maximalOffset.
 * With the defaults, 0.5 gives scale 0.775 and x -2.6. Rotate sets an absolute world angle of
 * value × 180 degrees.
 */
using UnityEngine;

namespace Abandoned.Puzzles.TA1000.Tbt12
{
    public class GearWithSpring : MonoBehaviour
    {
        [SerializeField]
        private Transform _spring;
        
        [SerializeField]
        private Transform _gear;

        [SerializeField]
        private float _minimalScale = 0.65f;
        
        [SerializeField]
        private float _minimalOffset = -3f;
        
        [SerializeField]
        private float _maximalOffset = -2.2f;
        
        public void Squize(float value)
        {
            _spring.localScale = new Vector3(1, _minimalScale + (.9f - _minimalScale) * value, 1);
            _gear.localPosition = new Vector3(_minimalOffset + (_maximalOffset - _minimalOffset) * value, 0, 0);
        }

        public void Rotate(float value)
        {
            _gear.eulerAngles = new Vector3(0, 0, value * 180);
        }
    }
}
