/*
 * Drives a looping mechanical animation from one phase value. Update advances the phase and maps
 * its sine to 0..1. It feeds that value to the spring gears, tumblers, sticks and two gear trains.
 * Opposite sticks get the inverted value, so they move against each other. Start must build the
 * trains before the first Update uses them. The middle and large gears belong to both trains with
 * the same multipliers, so both trains pass them the same angle each frame.
 */
using System.Collections.Generic;
using Abandoned.Puzzles.TA1000.Tbt12;
using UnityEngine;

namespace Abandoned.Puzzles.TA1000
{
    public class PuzzleTbt12 : MonoBehaviour
    {
        [Header("GearsAndSprings")]
        
        [SerializeField]
        private Tumbler _tumblerHorizontal;
        
        [SerializeField]
        private GearWithSpring _gearLeft;
        
        [SerializeField]
        private GearWithSpring _gearRight;
        
        [SerializeField]
        private Tumbler _tubmlerVertical;
        
        [SerializeField]
        private GearWithSpring _gearTop;
        
        [SerializeField]
        private GearWithSpring _gearBottom;
        
        [Header("Sticks")]
        
        [SerializeField]
        private Stick _stickLeft;
        
        [SerializeField]
        private Stick _stickRight;
        
        [SerializeField]
        private Stick _stickTop;
        
        [SerializeField]
        private Stick _stickBottom;
        
        [Header("Gears")]
        
        [SerializeField]
        private Gear _gearLarge;
        
        [SerializeField]
        private Gear _gearMiddle;
        
        [SerializeField]
        private Gear _gearLittleTop;
        
        [SerializeField]
        private Gear _gearLittleBottom;
        
        [SerializeField]
        private Gear _gearHandleTop;
        
        [SerializeField]
        private Gear _gearHandleBottom;

        private GearConnection _topTrain;
        private GearConnection _bottomTrain;

        /// <summary>
        /// The phase is in radians and grows by 2.5 per second, so one full cycle takes 2π / 2.5 ≈
        /// 2.5 s.
        /// </summary>
        private float _phase;
        
        private void Start()
        {
            _topTrain = new GearConnection();
            _topTrain.Add(_gearHandleTop, 1f);
            _topTrain.Add(_gearLittleTop, 0.75f);
            _topTrain.Add(_gearMiddle, 0.40f);
            _topTrain.Add(_gearLarge, 0.075f);
            
            _bottomTrain = new GearConnection();
            _bottomTrain.Add(_gearHandleBottom, 1f);
            _bottomTrain.Add(_gearLittleBottom, 0.75f);
            _bottomTrain.Add(_gearMiddle, 0.40f);
            _bottomTrain.Add(_gearLarge, 0.075f);
        }

        private void Update()
        {
            _phase += Time.deltaTime * 2.5f;
            
            // Maps the sine from -1..1 to 0..1; phase 0 gives 0.5.
            var value = (1 + Mathf.Sin(_phase)) / 2;
            
            _gearLeft.Squize(value);
            // For value 0..1, Sin(Sin(value)) spans about 0..0.745, so GearWithSpring.Rotate turns
            // the gear up to about 134 degrees.
            _gearLeft.Rotate(Mathf.Sin(Mathf.Sin(value)));
            
            _gearRight.Squize(value);
            _gearRight.Rotate(Mathf.Sin(Mathf.Sin(value)));
            
            _gearTop.Squize(value);
            _gearTop.Rotate(Mathf.Sin(Mathf.Sin(value)));
            
            _gearBottom.Squize(value);
            _gearBottom.Rotate(Mathf.Sin(Mathf.Sin(value)));
            
            _tubmlerVertical.Set(value);
            _tumblerHorizontal.Set(value);

            _stickLeft.Set(value);
            _stickRight.Set(1 - value);
            _stickTop.Set(value);
            _stickBottom.Set(1 - value);

            _topTrain.Rotate(value);
            _bottomTrain.Rotate(value);
        }

        /// <summary>
        /// Ordered gear train in which neighbouring gears turn in opposite directions. An even
        /// index turns positive and an odd one negative, scaled by 90 degrees. At value 1 the top
        /// train gives handle 90, little -67.5, middle 36 and large -6.75 degrees.
        /// </summary>
        private class GearConnection
        {
            private List<Gear> _gears = new List<Gear>();
            private List<float> _multiplier = new List<float>();

            public void Add(Gear gear, float multiplier)
            {
                _gears.Add(gear);
                _multiplier.Add(multiplier);
            }

            public void Rotate(float value)
            {
                for (int i = 0; i < _gears.Count; i++)
                {
                    _gears[i].Rotate(value * _multiplier[i] * (i % 2 == 0 ? 1 : -1) * 90.0f);
                }
            }
        }
    }
}
