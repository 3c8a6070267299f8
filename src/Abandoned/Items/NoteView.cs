/*
 * Fills two UI text fields from a note and shows this object; closing only deactivates it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Abandoned.Items
{
	public class NoteView : MonoBehaviour
	{
		[SerializeField] private Text _heading;
		[SerializeField] private Text _message;

		public void Open(Note note)
		{
			_heading.text = note.Heading;
			_message.text = note.Message;
			// Activation follows the text updates, so the panel first appears already showing this
			// note.
			gameObject.SetActive(true);
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}
	}
}
