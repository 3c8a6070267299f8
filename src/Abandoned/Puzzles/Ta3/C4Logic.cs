/*
 * Ties a BlankPuzzle to a choice among transitions, where each condition index selects the
 * transition at the same index. DoorSelected remembers the chosen transition, resets the puzzle
 * and shows the solved objects. LoadPortal then activates and triggers that transition.
 * DoorSelected has to run before LoadPortal for anything to load.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Abandoned.Puzzles.Ta3
{
    public class C4Logic : MonoBehaviour
    {
        [Header("Puzzle setup")]
        public BlankPuzzle puzzle;
     
        public GameObject[] solvedObjects;

        [Header("Solve conditions")] 
        public Cola.AbstractValue[] puzzleConditions;

        public Transition[] puzzleTransitions;
        
        private Transition _activeTransition;

        public float transitionDelay = 1f;
        
        private void OnEnable()
        {
            ResetPuzzle();
            
            foreach (GameObject solvedObject in solvedObjects)
            {
                solvedObject.SetActive(false);
            }
        }

        private void ResetPuzzle()
        {
            puzzle.ResetPuzzle();
            
            foreach (var puzzleCondition in puzzleConditions)
            {
                puzzleCondition.Value = 0;
            }
            foreach (var puzzleTransition in puzzleTransitions)
            {
                puzzleTransition.gameObject.SetActive(false);
            }
        }
        
        public void DoorSelected()
        {
            // The arrays are parallel, so puzzleTransitions must be at least as long as
            // puzzleConditions. If several conditions are positive, the last one wins. If none is,
            // the earlier choice is kept.
            for (int i = 0; i < puzzleConditions.Length; i++)
            {
                if (puzzleConditions[i].Value > 0)
                {
                    _activeTransition = puzzleTransitions[i];
                }
            }
            
            // Resetting only after reading matters, because the reset zeroes the conditions and
            // hides every transition.
            ResetPuzzle();
            
            foreach (GameObject solvedObject in solvedObjects)
            {
                solvedObject.SetActive(true);
            }
        }

        public void LoadPortal()
        {
            // Unity object truthiness: false when no transition was ever chosen or it was
            // destroyed.
            if (_activeTransition)
            {
                _activeTransition.gameObject.SetActive(true);
                _activeTransition.Interact();
            }
        }
    }
}
