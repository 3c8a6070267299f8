/*
 * Asset holding the perfocard puzzle clips. There are single clips for move, error and disable,
 * plus two indexed banks. GetSound picks a bank by type and returns the clip at the given index.
 */
using UnityEngine;

namespace Abandoned.Ta3
{
    [CreateAssetMenu(fileName = "PerfocardSounds", menuName = "Settings/TA3/PerfocardSounds")]
    public class PerfocardSounds : ScriptableObject
    {
        public AudioClip moveSound;
        public AudioClip errorSound;
        public AudioClip disableSound;
        public AudioClip[] mboxSounds;

        public AudioClip[] pianoSounds;

        public enum SoundType
        {
            MBOX,
            PIANO
        }

        public AudioClip GetSound(SoundType soundType, int id)
        {
            switch (soundType)
            {
                case SoundType.MBOX:
                    // An id outside the bank's bounds throws IndexOutOfRangeException, and no
                    // range check is made here.
                    return mboxSounds[id];
                case SoundType.PIANO:
                    return pianoSounds[id];
            }

            // Reached only for an enum value that matches neither case.
            return null;
        }
    }
}
