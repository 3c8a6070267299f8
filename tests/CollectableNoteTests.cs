/*
 * Tests collectable notes: a clicked note flies to the notes button and is stored, the keys are
 * saved to ta1.notes.txt on leaving a room and restored on reload, and the viewer pages through
 * them. LoadNotes builds the notes button, the viewer with its text and its Prev and Next buttons
 * on the screen canvas, and puts note n1 in the hall. It can also preset a list of collected keys.
 */
using System.IO;
using System.Linq;
using Example;
using FenleZo.Abandoned.Controllers;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CollectableNoteTests : SceneTest
    {
        /// <summary>
        /// Screen pixels on the 1920×1080 screen: the notes button is near the top right, and Prev
        /// and Next sit on either side of the viewer's centre.
        /// </summary>
        private static readonly Vector2 NotesButton = new Vector2(1650, 980), Prev = new Vector2(600, 540), Next = new Vector2(1320, 540);
        private CollectableNotesController _notes;
        private CollectableNoteController _note;

        private ChapterScene LoadNotes(params string[] collected) => Load(s =>
        {
            Transform screen = UiKit.Screen(s);
            _notes = UiKit.Panel(screen, "Notes", NotesButton, new Vector2(100, 100)).gameObject.AddComponent<CollectableNotesController>();
            _notes.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(_notes.ShowNotes);
            _notes.gameObject.AddComponent<AudioSource>();
            _notes.notes = collected;
            // A 1 s flight with ease-in-out, so the pick-up test can predict how far the note has
            // gone at a given time.
            _notes.pickupDuration = 1;
            _notes.pickupEasing = AnimationCurve.EaseInOut(0, 0, 1, 1);
            _notes.notesView = UiKit.Ui<UnityEngine.UI.Image>(screen, "NotesView", UiKit.Centre, new Vector2(1000, 800)).gameObject;
            _notes.noteText = UiKit.Ui<TextMeshProUGUI>(_notes.notesView.transform, "Text", UiKit.Centre, new Vector2(600, 600));
            // The text takes no raycasts, so taps land only on the viewer and its buttons.
            _notes.noteText.raycastTarget = false;
            _notes.prevNoteButton = UiKit.Panel(_notes.notesView.transform, "Prev", Prev, new Vector2(100, 100), _notes.PrevNote);
            _notes.nextNoteButton = UiKit.Panel(_notes.notesView.transform, "Next", Next, new Vector2(100, 100), _notes.NextNote);

            _note = ChapterScene.Child(s.Rooms[0].transform, "Note", new Vector3(3, 2)).AddComponent<CollectableNoteController>();
            // The collider is what the tap on the note hits.
            _note.gameObject.AddComponent<BoxCollider2D>();
            _note.noteKey = "n1";
        });

        [Fact]
        public void ClickingANoteFliesItToTheNotesButtonAndKeepsItWithTheProgress()
        {
            var scene = LoadNotes();
            Assert.True(_note.gameObject.activeInHierarchy);
            // The flight ends at the notes button, projected into the world at z 0.
            Vector3 from = _note.transform.position, to = scene.Camera.ScreenToWorldPoint(NotesButton);
            to.z = 0;

            UiKit.Tap(scene.Camera.WorldToScreenPoint(from));
            // Together with the two frames Tap runs, this puts the flight a quarter of its second
            // in.
            Host.Run(0.25f - 2 / 60f);
            // EaseInOut(0,0,1,1) gives 3t² − 2t³ at t = 0.25: 0.1875 − 0.03125 = 0.15625 of the
            // distance.
            Assert.InRange(Vector3.Distance(from, _note.transform.position) / Vector3.Distance(from, to), 0.15f, 0.16f); // eased, a quarter of the time in
            // A zero cross product means the note stays on the straight line from its start to the
            // button.
            Assert.Equal(0f, Vector3.Cross(to - from, _note.transform.position - from).magnitude, 3);
            // The pick-up sound from the inventory settings plays as a one-shot on the notes
            // button's source.
            Assert.Equal(ChapterScene.Current.Settings.InventorySettings.PickUp, _notes.GetComponent<AudioSource>().PlayedOneShots.Last());
            Host.Run(0.8f);
            // After the flight the note is hidden and its key is added.
            Assert.False(_note.gameObject.activeSelf);
            Assert.Equal(new[] { "n1" }, _notes.notes);

            Click(scene.Rooms[0].transform.position + new Vector3(7.5f, 0));
            Assert.Equal("Study", scene.Map.LocationName);
            // Leaving the hall writes the collected keys as a JSON array.
            Assert.Equal("[\"n1\"]", File.ReadAllText(SaveFile("ta1.notes.txt")));

            // After the reset, persistentDataPath is set back to this test's folder so the reload
            // reads the file just saved; no keys are preset, so n1 can only come from the save.
            Host.Reset();
            Application.persistentDataPath = DataPath;
            scene = LoadNotes();
            Assert.Equal(new[] { "n1" }, _notes.notes);
            Click(scene.Rooms[1].transform.position - new Vector3(7.5f, 0));
            Assert.Equal("Hall", scene.Map.LocationName);
            // A collected note stays hidden when its room is shown again.
            Assert.False(_note.gameObject.activeSelf);
        }

        [Fact]
        public void ShowNotesOpensOnTheNewestAndStepsWithButtonsHiddenAtTheEnds()
        {
            UiKit.Language("n1", "n2", "n3");
            LoadNotes("n1", "n2", "n3");
            Assert.False(_notes.notesView.activeSelf);

            UiKit.Tap(NotesButton);
            Assert.True(_notes.notesView.activeSelf);
            (string, bool, bool) Shown() => (_notes.noteText.text, _notes.prevNoteButton.gameObject.activeSelf, _notes.nextNoteButton.gameObject.activeSelf);
            // The viewer opens on the newest note, N3, with Next hidden; Prev hides on the first
            // note.
            Assert.Equal(("N3", true, false), Shown());
            UiKit.Tap(Prev);
            Assert.Equal(("N2", true, true), Shown());
            UiKit.Tap(Prev);
            Assert.Equal(("N1", false, true), Shown());
            UiKit.Tap(Next);
            Assert.Equal(("N2", true, true), Shown());
        }

        [Fact]
        public void ShowNotesWithoutNotesOpensAnEmptyViewer()
        {
            LoadNotes();
            UiKit.Tap(NotesButton);
            // With no notes the viewer still opens, with empty text, both buttons hidden and no
            // exception.
            Assert.Equal((true, "", false, false), (_notes.notesView.activeSelf, _notes.noteText.text, _notes.prevNoteButton.gameObject.activeSelf, _notes.nextNoteButton.gameObject.activeSelf));
            Assert.Empty(Host.Exceptions);
        }
    }
}
