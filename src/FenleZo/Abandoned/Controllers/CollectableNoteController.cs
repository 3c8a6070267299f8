/*
 * Scene pickup for one note. It hides itself on Start if its key has already been collected. When
 * clicked, it hands itself to the notes singleton, which animates and records it.
 */
using UnityEngine;

namespace FenleZo.Abandoned.Controllers
{
    public class CollectableNoteController : MonoBehaviour
    {
        public string noteKey;

        private void Start()
        {
            if (Singleton<CollectableNotesController>.Instance.HasNote(noteKey))
            {
                gameObject.SetActive(false);
            }
        }
        
        private void OnMouseDown()
        {
            Singleton<CollectableNotesController>.Instance.PickUpNote(this);
        }
    }
}
