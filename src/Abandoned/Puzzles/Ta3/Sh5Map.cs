/*
 * Checks a row of cycling map cells against a fixed sequence. OnEnable gives every cell the shared
 * change sound. Update compares each cell's Index with the matching _password entry, and on the
 * first full match it disables the cells and reports the puzzle solved. Tick runs every frame,
 * solved or not.
 */
using Abandoned.Cola;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3
{
    public class Sh5Map : PuzzleFullscreen
    {
        [Header("Cells")] 
        [SerializeField] private Sh5MapCell[] _cells;
        [SerializeField] private int[] _password;
        private bool _solved;
        
        [Header("Sounds")]
        [SerializeField] private AudioSource _soundChange;

        private void OnEnable()
        {
            OnOpen();
            foreach (var cell in _cells)
                cell.SetSound(_soundChange);
        }

        private void Update()
        {
            if (!_solved)
            {
                var solved = true;
                // _password needs at least as many entries as _cells; one mismatch keeps solved
                // false for the rest of the loop.
                for (var i = 0; i < _cells.Length; i++)
                    solved = solved && _cells[i].Index == _password[i];
                
                if (solved) 
                    Solved();
            }
            
            Tick();
        }

        private void Solved()
        {
            _solved = true;
            
            foreach (var cell in _cells)
                cell.enabled = false;
            
            OnSolved();
        }
    }   
}
