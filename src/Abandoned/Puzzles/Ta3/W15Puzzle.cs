/*
 * Lets the player drop pieces onto goal slots. Every element reports drops to OnDrop, which snaps
 * a piece onto the first free, overlapping, matching goal and links the two both ways; otherwise
 * it plays the no-fit sound and resets the piece. After each placement, every element must hold a
 * goal it Equals for OnSolved to fire.
 */
using System.Linq;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3
{
    public class W15Puzzle : PuzzleFullscreen
    {
        [SerializeField] private PuzzleElement[] _elements;
        [SerializeField] private PuzzleElement[] _goals;
        
        [SerializeField] private AudioSource _placed;
        [SerializeField] private AudioSource _notFit;
        
        private PuzzleElement _selected;
        private Vector3 _lastPosition;
        
        private void OnEnable()
        {
            foreach (var element in _elements)
                element.Listen(OnDrop);

            OnOpen();
        }

        private void OnDisable()
        {
            foreach (var element in _elements)
                element.Unlisten();
        }
        
        private void OnDrop(PuzzleElement selected, Vector2 position)
        {
            foreach (var goal in _goals)
            {
                // A goal that already holds any piece, this one included, is skipped.
                if (goal.Other == null && goal.Overlap(position) && goal.Alike(selected))
                {
                    selected.transform.localPosition = goal.transform.localPosition;
                    selected.transform.localRotation = goal.transform.localRotation;
                    
                    // Moving a piece off its old goal clears that goal's link, so the goal becomes
                    // free again.
                    if (selected.Other != null)
                        selected.Other.Other = null;
                    
                    goal.Other = selected;
                    selected.Other = goal;
                    
                    if (_placed != null)
                    {
                        _placed.Play();
                    }

                    CheckComplete();
                    return;
                }
            }

            if (_notFit != null)
            {
                _notFit.Play();
            }
            selected.Reset();
        }

        private void Update()
        {
            Tick();
        }

        private void CheckComplete()
        {
            var unsolved = _elements.Any(e => e.Other == null || !e.Equals(e.Other));
            if (unsolved)
                return;
            
            OnSolved();
        }
    }
}
