/*
 * Runs a 14×14 punch-card puzzle. A cursor (rowId, cellId) moves across the grid, the player
 * punches or clears cells, and the card can be played back row by row with music-box or piano
 * sounds. perfocardRows holds the card state and cellsMatrix holds the matching scene objects.
 * Start must build the rows before the matrix, because the matrix setup redraws everything from
 * the rows. Cursor moves start a timed tween driven from Update, and while it runs, moves and
 * punches are ignored. StartPlayPiano blocks input and plays the card, then CheckPuzzle compares
 * every cell with answer, marks the puzzle solved or rejects the attempt, and lifts the block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Abandoned.Cola;
using Abandoned.Ta3;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Abandoned.Puzzles.Ta3
{
    public class HousePuzzleLogic : MonoBehaviour
    {
        /// <summary>
        /// Both sizes must match the answer grid and the children named r0..r13 and 0..13 that
        /// InitCellsMatrix looks up.
        /// </summary>
        private const int ROWS_COUNT = 14;
        private const int CELLS_COUNT = 14;

        [Header("UI")]
        public GameObject cellsObject;
        public GameObject head;
        public GameObject verticalLine;
        public GameObject horizontalLine;
        public AnimationCurve headChangeCurve;
        /// <summary>
        /// Length in seconds of the cursor tween. TickUiControls divides elapsed time by it, so at
        /// 0.5 s a move is halfway after 0.25 s.
        /// </summary>
        public float headChangeDuration = 0.5f;
        public float rowPlaybackDelay = 0.5f;

        [Header("Audio")]
        public PerfocardSounds perfocardSounds;
        public AudioSource audioSourceOne;
        public AudioSource audioSourceTwo;
        public AudioSource audioPianoFail;
        
        [Header("Global")]
        public ItemInput cardMaker;
        public ItemInput piano;

        public AbstractValue puzzleSolve;
        
        private GameObject[,] cellsMatrix;
        /// <summary>
        /// Cursor position into perfocardRows and cellsMatrix; ChangeRow and ChangeCell clamp both
        /// to 0..13.
        /// </summary>
        private int rowId = 0;
        private int cellId = 0;

        /// <summary>
        /// Rows and cells are structs, so changes must be written through the array element, as in
        /// perfocardRows[i].cells[j].value; a local copy would not change the card.
        /// </summary>
        private PerfocardRow[] perfocardRows;

        /// <summary>
        /// Expected card, indexed [row, column]. The six predefined cells are also true here, so
        /// they never cause a mismatch, and the last row is all false.
        /// </summary>
        private bool[,] answer;

        void Start()
        {
            InitPerfocardRows();
            InitCellsMatrix();
        }

        private void Update()
        {
            TickUiControls();
        }

        private void InitPerfocardRows()
        {
            perfocardRows = new PerfocardRow[ROWS_COUNT];
            for (int i = 0; i < perfocardRows.Length; i++)
            {
                // Indexing the array element calls Init on the stored struct itself, not on a
                // copy.
                perfocardRows[i].Init(perfocardSounds, CELLS_COUNT, i);
            }

            // Locks column 10 of each odd row from 1 to 11 as punched; ChangeCurrentCell refuses
            // to change these cells.
            perfocardRows[1].cells[10].PredefineAsEnabled();
            perfocardRows[3].cells[10].PredefineAsEnabled();
            perfocardRows[5].cells[10].PredefineAsEnabled();
            perfocardRows[7].cells[10].PredefineAsEnabled();
            perfocardRows[9].cells[10].PredefineAsEnabled();
            perfocardRows[11].cells[10].PredefineAsEnabled();


            answer = new[,] {
                {false, false, false, false, false, false, true, false, false, false, false, false, false, false}, //0
                {false, false, false, false, false, false, false, false, false, false, true, false, false, false}, 
                {false, false, false, false, false, false, false, false, false, false, true, false, false, false}, 
                {false, false, false, false, false, false, false, false, false, false, true, false, false, false}, 
                {false, false, false, false, false, false, false, false, false, false, false, true, false, false}, 
                {false, false, false, false, false, false, false, false, false, false, true, false, false, false}, 
                {false, false, false, false, false, false, false, false, false, true, false, false, false, false}, //6
                {false, false, false, false, false, false, false, false, false, false, true, false, false, false}, 
                {false, false, false, false, false, false, false, false, false, false, true, false, false, false}, 
                {false, false, false, false, false, false, false, false, false, false, true, false, false, false}, 
                {false, false, false, false, false, false, false, false, true, false, false, false, false, false}, 
                {false, false, false, false, false, false, false, false, false, false, true, false, false, false}, 
                {false, false, false, false, false, false, true, false, false, false, false, false, false, false}, //12
                {false, false, false, false, false, false, false, false, false, false, false, false, false, false}
            };
        }

        private void PlaySoundOne(AudioClip clip)
        {
            audioSourceOne.PlayOneShot(clip);
        }
        
        private void PlaySoundTwo(AudioClip clip)
        {
            audioSourceTwo.PlayOneShot(clip);
        }

        public void PlayColumnSound(int columnId)
        {
            PlaySoundOne(perfocardSounds.GetSound(PerfocardSounds.SoundType.MBOX, columnId));
        }
        
        private void PlayCell(PerfocardSounds.SoundType soundType, PerfocardCell cell)
        {
            // Columns 0–6 play on audioSourceOne and columns 7–13 on audioSourceTwo, so the notes
            // of one row are split across two sources.
            if (cell.id < 7)
            {
                PlaySoundOne(perfocardSounds.GetSound(soundType, cell.id));
            }
            else
            {
                PlaySoundTwo(perfocardSounds.GetSound(soundType, cell.id));
            }
        }

        private void PlayCurrentCell(PerfocardSounds.SoundType soundType)
        {
            PlayCell(soundType, perfocardRows[rowId].cells[cellId]);
        }

        public void PlayPerfocardMbox()
        {
            PlayPerfocard(PerfocardSounds.SoundType.MBOX);
        }

        public void PlayPerfocardPiano()
        {
            PlayPerfocard(PerfocardSounds.SoundType.PIANO);
        }

        private void PlayPerfocard(PerfocardSounds.SoundType soundType)
        {
            StartCoroutine(PlayRows(soundType));
        }

        /// <summary>
        /// Plays one row per step: every punched cell in the row sounds together, then waits
        /// rowPlaybackDelay. With 14 rows at 0.5 s that is about 7 s before CheckPuzzle runs; only
        /// the piano playback is checked, the music-box one is a preview.
        /// </summary>
        private IEnumerator PlayRows(PerfocardSounds.SoundType soundType)
        {
            for (int j = 0; j < perfocardRows.Length; j++)
            {
                for (int i = 0; i < perfocardRows[j].cells.Length; i++)
                {
                    if (perfocardRows[j].cells[i].value)
                    {
                        PlayCell(soundType, perfocardRows[j].cells[i]);
                    }
                }
                
                yield return new WaitForSeconds(rowPlaybackDelay);
            }
            
            if (soundType == PerfocardSounds.SoundType.PIANO)
            {
                CheckPuzzle();
            }
        }

        private void InitCellsMatrix()
        {
            cellsMatrix = new GameObject[ROWS_COUNT, CELLS_COUNT];

            for (int i = 0; i < ROWS_COUNT; i++)
            {
                // Each grid position maps to the scene object r{row}/{column} under cellsObject.
                Transform row = cellsObject.transform.Find("r" + i);
                if (!row)
                {
                    Debug.LogError("Perfocard row not found: " + i);
                    // Stops at the first missing row or cell, which leaves later entries null and
                    // skips UpdateAllUi.
                    return;
                }
                
                for (int j = 0; j < CELLS_COUNT; j++)
                {
                    Transform cell = row.Find(j.ToString());
                    if (!cell)
                    {
                        Debug.LogError("Perfocard row/cell not found: " + i + "/" + j);
                        return;
                    }

                    cellsMatrix[i, j] = cell.gameObject;
                }
            }
            
            // Needs perfocardRows to exist, which is why Start initialises the rows before the
            // matrix.
            UpdateAllUi();
        }

        private void UpdateAllUi()
        {
            for (int i = 0; i < ROWS_COUNT; i++)
            {
                for (int j = 0; j < CELLS_COUNT; j++)
                {
                    UpdateCellUi(perfocardRows[i].cells[j]);
                }
            }
            // Snaps the cursor straight to its cell, with no tween and no sound.
            UpdateControlsUi(true);
        }

        private void UpdateCurrentCellUi()
        {
            UpdateCellUi(perfocardRows[rowId].cells[cellId]);
        }

        private void UpdateCellUi(PerfocardCell cell)
        {
            // A punched cell hides its object and an unpunched cell shows it, so the visible
            // objects are the unpunched surface.
            if (cell.value)
            {
                cellsMatrix[cell.rowId, cell.id].SetActive(false);
            }
            else
            {
                cellsMatrix[cell.rowId, cell.id].SetActive(true);
            }
        }
        
        /// <summary>
        /// Advances the cursor tween linearly. Progress is elapsed time divided by
        /// headChangeDuration, clamped at 1, and at 1 the tween ends and the flag clears.
        /// </summary>
        private void TickUiControls()
        {
            if (controlsUpdateActive)
            {
                controlsUpdateTime += Time.deltaTime;
                float progress = controlsUpdateTime / headChangeDuration;
                if (progress >= 1f)
                {
                    progress = 1f;
                    controlsUpdateActive = false;
                }
                SetControlsUiPosition(progress);
            }
        }
        
        /// <summary>
        /// True while the cursor tween runs; ChangeRow, ChangeCell and ChangeCurrentCell do nothing
        /// while it is set.
        /// </summary>
        private bool controlsUpdateActive = false;
        private float controlsUpdateTime = 0f;
        /// <summary>
        /// Start points of the tween, captured by UpdateControlsUi before each move.
        /// </summary>
        private Vector3 prevHeadPosition;
        private Vector3 prevHorizontalLinePosition;
        private Vector3 prevVerticalLinePosition;
        
        private void UpdateControlsUi(bool skipTransition = false)
        {
            // Snapshots the current positions as the lerp origins; the target is read from
            // cellsMatrix on each tick.
            prevHeadPosition = head.transform.position;
            prevHorizontalLinePosition = horizontalLine.transform.position;
            prevVerticalLinePosition = verticalLine.transform.position;

            if (skipTransition)
            {
                SetControlsUiPosition(1f, true);
            }
            else
            {
                controlsUpdateTime = 0f;
                controlsUpdateActive = true;
            }
        }
        
        /// <summary>
        /// The head follows both axes, the horizontal line only y and the vertical line only x, so
        /// the two lines cross at the head; z is left unchanged.
        /// </summary>
        private void SetControlsUiPosition(float progress, bool skipSound = false)
        {
            Vector3 targetPosition = cellsMatrix[rowId, cellId].transform.position;

            // update head position
            Vector3 headPosition = head.transform.position;
            headPosition.x = Mathf.Lerp(prevHeadPosition.x, targetPosition.x, progress);
            headPosition.y = Mathf.Lerp(prevHeadPosition.y, targetPosition.y, progress);
            head.transform.position = headPosition;

            // update horizontal line position
            Vector3 horizontalLinePosition = horizontalLine.transform.position;
            horizontalLinePosition.y = Mathf.Lerp(prevHorizontalLinePosition.y, targetPosition.y, progress);
            horizontalLine.transform.position = horizontalLinePosition;
            
            // update vertical line position
            Vector3 verticalLinePosition = verticalLine.transform.position;
            verticalLinePosition.x = Mathf.Lerp(prevVerticalLinePosition.x, targetPosition.x, progress);
            verticalLine.transform.position = verticalLinePosition;

            // At the end of an animated move the new cell's music-box note plays; the initial snap
            // passes skipSound and stays silent.
            if (progress == 1f && !skipSound)
            {
                PlayCurrentCell(PerfocardSounds.SoundType.MBOX);
            }
        }

        public void CellUp()
        {
            ChangeRow(-1);
        }

        public void CellDown()
        {
            ChangeRow(1);
        }

        private void ChangeRow(int delta)
        {
            if (controlsUpdateActive)
            {
                return;
            }

            // Clamping still starts a tween. At row 0, CellUp gives -1, which clamps back to 0, so
            // the head re-animates in place and replays the note.
            rowId += delta;
            if (rowId < 0)
            {
                rowId = 0;
            }

            if (rowId >= ROWS_COUNT)
            {
                rowId = ROWS_COUNT - 1;
            }

            UpdateControlsUi(false);
        }
        
        public void CellRight()
        {
            ChangeCell(1);
        }

        public void CellLeft()
        {
            ChangeCell(-1);
        }

        private void ChangeCell(int delta)
        {
            if (controlsUpdateActive)
            {
                return;
            }
            
            cellId += delta;
            if (cellId < 0)
            {
                cellId = 0;
            }

            if (cellId >= CELLS_COUNT)
            {
                cellId = CELLS_COUNT - 1;
            }

            UpdateControlsUi(false);
        }

        public void ChangeCurrentCell(bool enable)
        {
            if (controlsUpdateActive)
            {
                return;
            }

            // A predefined cell only plays the error sound and stays punched.
            if (perfocardRows[rowId].cells[cellId].isPredefined)
            {
                PlaySoundOne(perfocardSounds.errorSound);
                return;
            }
            
            // Only a real change redraws the cell, but the sound below plays either way, so
            // punching an already punched cell replays its note.
            if (perfocardRows[rowId].cells[cellId].value != enable)
            {
                perfocardRows[rowId].cells[cellId].value = enable;
                UpdateCurrentCellUi();
            }

            if (perfocardRows[rowId].cells[cellId].value)
            {
                PlayCurrentCell(PerfocardSounds.SoundType.MBOX);
            }
            else
            {
                PlaySoundOne(perfocardSounds.disableSound);
            }
        }

        public void ExitPerfocardMachine()
        {
            cardMaker.Remove(0.3f);
        }

        /// <summary>
        /// Compares all 196 cells against answer without stopping at the first mismatch.
        /// </summary>
        private void CheckPuzzle()
        {
            bool correct = true;
            for (int i = 0; i < ROWS_COUNT; i++)
            {
                for (int j = 0; j < CELLS_COUNT; j++)
                {
                    if (perfocardRows[i].cells[j].value != answer[i, j])
                    {
                        correct = false;
                    }
                }
            }

            if (correct)
            {
                puzzleSolve.Value = 1;
            }
            else
            {
                audioPianoFail.Play();
                piano.Remove(0f);
            }

            // Runs on both outcomes and releases the block that StartPlayPiano added under the
            // same key.
            BlockInputManager.Instance.RemoveBlock(nameof(HousePuzzleLogic));
        }
        
        public void StartPlayPiano()
        {
            // Input stays blocked for the whole playback, about ROWS_COUNT × rowPlaybackDelay
            // seconds, until CheckPuzzle releases it.
            BlockInputManager.Instance.AddBlock(nameof(HousePuzzleLogic));
            PlayPerfocard(PerfocardSounds.SoundType.PIANO);
        }

        public void StopPlayPiano()
        {
            // For compatibility
        }
        
        /// <summary>
        /// One card row. Init allocates its cells and gives each one its row id and column index,
        /// which UpdateCellUi and PlayCell use to find the cell's scene object and sound.
        /// </summary>
        [Serializable]
        public struct PerfocardRow
        {
            public int id;
            
            [SerializeField]
            public PerfocardCell[] cells;

            public void Init(PerfocardSounds perfocardSounds, int size, int id)
            {
                cells = new PerfocardCell[size];
                this.id = id;
                for (int i = 0; i < size; i++)
                {
                    cells[i].Init(perfocardSounds, id, i);
                }
            }
        }
        
        [Serializable]
        public struct PerfocardCell
        {
            public int rowId;
            public int id;

            public PerfocardSounds perfocardSounds;

            [SerializeField]
            public bool value;
            
            [SerializeField]
            public bool isPredefined;

            public void Init(PerfocardSounds perfocardSounds, int rowId, int id)
            {
                this.perfocardSounds = perfocardSounds;
                this.rowId = rowId;
                this.id = id;
            }

            /// <summary>
            /// Marks a cell punched and locked; in this code it is called only at setup, from
            /// InitPerfocardRows.
            /// </summary>
            public void PredefineAsEnabled()
            {
                value = true;
                isPredefined = true;
            }
        }
    }
}
