/*
 * Fullscreen puzzle solved when an AbstractValue falls inside a Threshold. Update checks the
 * threshold only while the inherited Value is near 0 and calls OnSolved when it is met, and it
 * calls Tick every frame. OnEnable hides the object instead of opening it if Value is already
 * about 1 and _disableOnSolve is set. ResetPuzzle zeroes both values so checking resumes.
 */
using System;
using Abandoned.Cola;
using Elbenia.Components;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3
{
    public class BlankPuzzle : PuzzleFullscreen
    {
        [SerializeField] 
        private AbstractValue _value;

        [SerializeField] 
        private Threshold _threshold;

        [SerializeField]
        private bool _disableOnSolve = true;

        private void OnEnable()
        {
            if (_disableOnSolve && Math.Abs(Value - 1) < 0.001f)
            {
                gameObject.SetActive(false);
                return;
            }
            
            OnOpen();
        }

        public void Update()
        {
            if (Math.Abs(Value) < 0.001f)
            {
                if (_threshold.In(_value.Value))
                {
                    OnSolved();
                }
            }
            
            Tick();
        }

        public void ResetPuzzle()
        {
            _value.Value = 0;
            Value = 0f;
        }
    }
}
