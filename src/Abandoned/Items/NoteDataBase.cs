/*
 * Keeps notes, each a uid with a heading and message, in an asset and finds one by uid.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Abandoned.Items
{
    [Serializable]
    public class Note
    {
        public string Uid;
        public string Heading;
        public string Message;
    }

    [CreateAssetMenu(fileName = "NoteDataBase", menuName = "Abandoned/NoteDataBase")]
    public class NoteDataBase : ScriptableObject
    {
        [SerializeField]
        public Note[] Notes = new Note[0];

        /// <summary>
        /// The note with this uid, or null.
        /// </summary>
        public Note Get(string uid)
        {
            // The first note listed with that uid wins; no match gives null.
            return Notes.FirstOrDefault(x => x.Uid == uid);
        }
    }
}
