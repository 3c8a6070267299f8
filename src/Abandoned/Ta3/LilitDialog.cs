/*
 * Dialogue asset made of ordered phrases. Each phrase is marked as Lilit's or not and may offer
 * questions. A question has an answer, a win flag and an optional dialog asset to continue with.
 */
using UnityEngine;

namespace Abandoned.Ta3
{
    [CreateAssetMenu(fileName = "LilitDialog", menuName = "Settings/TA3/LilitDialog")]
    public class LilitDialog : ScriptableObject
    {
        [System.Serializable]
        public struct Phrase
        {
            public bool ownerLilit;
            public string text;
            [SerializeField]
            public Question[] questions;
        }

        [System.Serializable]
        public struct Question
        {
            public string text;
            public string answer;
            public bool isWin;
            public LilitDialog loopDialog;
        }

        public Phrase[] phrases;
    }
}
