/*
 * Singleton note collection and viewer. A click on a pickup calls PickUpNote, which plays a sound
 * and records the note's start position and a target derived from this object's screen position.
 * Each Update then lerps the pickup along an eased curve. When the timer runs out,
 * PickUpNoteFinish hides the pickup and appends its key to notes. The viewer pages through notes
 * by index, and UpdateUI draws the localized text and the arrow buttons.
 */
using System.Linq;
using FenleZo.Abandoned.Model.Managers;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace FenleZo.Abandoned.Controllers
{
    public class CollectableNotesController : Singleton<CollectableNotesController>
    {
        [Header("View")]
        public TextMeshProUGUI noteText;

        public GameObject notesView;

        public Button prevNoteButton;
        public Button nextNoteButton;

        [Header("Pickup")]
        public float pickupDuration;

        public AnimationCurve pickupEasing;

        [Header("Notes")]
        private int currentNote;

        /// <summary>
        /// Collected note keys in pickup order, also used as localization keys. A newly collected
        /// key goes on the end, so the last entry is the newest.
        /// </summary>
        public string[] notes;

        AudioSource audioSource;

        private Camera mainCamera;

        /// <summary>
        /// Seconds left of the current pickup flight; 0 means no flight is running.
        /// </summary>
        private float currentPickupDuration;

        /// <summary>
        /// The pickup in flight. PickUpTick and PickUpNoteFinish both rely on it.
        /// </summary>
        private CollectableNoteController collectableNoteController;

        private Vector3 notesPosition;

        private Vector3 notePosition;
        
        private void Start()
        {
            audioSource = GetComponent<AudioSource>();

            mainCamera = Camera.main;
            
            // The viewer starts closed, which also plays the close sound once at startup.
            HideNotes();
        }

        private void Update()
        {
            PickUpTick();
        }

        public bool HasNote(string note)
        {
            // Linear search over the keys; a key collected twice would still just count as
            // present.
            return notes.Contains(note);
        }

        public void PickUpNote(CollectableNoteController collectableNoteController)
        {
            audioSource.PlayOneShot(FenleZo.Abandoned.Model.Managers.SettingsManager.Instance.settings.InventorySettings.PickUp);
            
            // A note still in flight is collected at once, so a second pickup does not drop it.
            if (currentPickupDuration > 0)
            {
                PickUpNoteFinish();
            }

            this.collectableNoteController = collectableNoteController;

            notePosition = collectableNoteController.gameObject.transform.position;

            // This object's position is treated as screen coordinates and converted to world
            // space. Z is zeroed so the note flies on the 2D plane.
            notesPosition = mainCamera.ScreenToWorldPoint(transform.position);
            notesPosition.z = 0;

            currentPickupDuration = pickupDuration;
        }

        private void PickUpTick()
        {
            if (currentPickupDuration > 0)
            {
                currentPickupDuration -= Time.deltaTime;
                // Clamping to exactly 0 makes the final frame land on curve time 1 and lets the
                // equality check below finish the pickup. For example, with pickupDuration 0.5 and
                // 0.3 left, the curve is evaluated at 1 - 0.3/0.5 = 0.4.
                if (currentPickupDuration < 0)
                {
                    currentPickupDuration = 0;
                }

                collectableNoteController.gameObject.transform.position = Vector3.Lerp(notePosition, notesPosition, pickupEasing.Evaluate(1-currentPickupDuration/pickupDuration));

                if (currentPickupDuration == 0)
                {
                    PickUpNoteFinish();
                }
            }
        }

        private void PickUpNoteFinish()
        {
            collectableNoteController.gameObject.SetActive(false);
            // Concat builds a new array one longer each time, and nothing checks for duplicate
            // keys.
            notes = notes.Concat(new string[] {collectableNoteController.noteKey}).ToArray();
        }

        /// <summary>
        /// Opens on the most recent note. With no notes the index is -1 and the viewer opens empty.
        /// </summary>
        public void ShowNotes()
        {
            currentNote = notes.Length - 1;

            audioSource.PlayOneShot(FenleZo.Abandoned.Model.Managers.SettingsManager.Instance.settings.InventorySettings.Open);
            
            UpdateUI();
            
            notesView.SetActive(true);
        }
        
        public void HideNotes()
        {
            audioSource.PlayOneShot(FenleZo.Abandoned.Model.Managers.SettingsManager.Instance.settings.InventorySettings.Close);

            notesView.SetActive(false);
        }

        public void PrevNote()
        {
            audioSource.PlayOneShot(FenleZo.Abandoned.Model.Managers.SettingsManager.Instance.settings.InventorySettings.PickUp);

            // Clamped at the first note; the click sound still plays on the boundary.
            if (currentNote > 0)
            {
                currentNote--;
            }
            
            UpdateUI();
        }
        
        public void NextNote()
        {
            audioSource.PlayOneShot(FenleZo.Abandoned.Model.Managers.SettingsManager.Instance.settings.InventorySettings.PickUp);

            // Clamped at the last note.
            if (currentNote < notes.Length - 1)
            {
                currentNote++;
            }
            
            UpdateUI();
        }

        /// <summary>
        /// Previous is hidden on the first note and next on the last; a single note or none hides
        /// both.
        /// </summary>
        private void UpdateUI()
        {
            // The length check keeps the -1 index of an empty list from being used.
            noteText.text = notes.Length > 0 ? LanguageManager.Instance.GetTextValue(notes[currentNote]) : string.Empty;

            prevNoteButton.gameObject.SetActive(true);
            nextNoteButton.gameObject.SetActive(true);
            
            if (currentNote <= 0)
            {
                prevNoteButton.gameObject.SetActive(false);
            }
            
            if (currentNote >= notes.Length - 1)
            {
                nextNoteButton.gameObject.SetActive(false);
            }
        }
        
        public void UpdateTexts()
        {
            UpdateUI();
        }
    }
}
