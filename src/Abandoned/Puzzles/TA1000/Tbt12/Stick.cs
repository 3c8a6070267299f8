using UnityEngine;

namespace Abandoned.Puzzles.TA1000.Tbt12
{
    public class Stick : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _from;

        [SerializeField]
        private Vector3 _to;

        /// <summary>
        /// Moves the stick from _from at 0 to _to at 1, in local space.
        /// </summary>
        public void Set(float value)
        {
            transform.localPosition = Vector3.Lerp(_from, _to, value);
        }
    }
}
