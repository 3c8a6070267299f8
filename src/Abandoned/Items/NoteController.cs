/*
 * Opens the note view with the note that NoteDataBase returns for the uid, and closes the view on
 * request.
 */
using Zenject;

namespace Abandoned.Items
{
    public class NoteController
    {
        private readonly NoteDataBase _notes;
        private readonly NoteView _view;

        [Inject]
        public NoteController(NoteDataBase notes, NoteView view)
        {
            _notes = notes;
            _view = view;
        }

        public void Open(string noteUid)
        {
            _view.Open(_notes.Get(noteUid));
        }

        public void Close()
        {
            _view.Close();
        }
    }
}
