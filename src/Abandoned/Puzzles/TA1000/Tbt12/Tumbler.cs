using UnityEngine;

namespace Abandoned.Puzzles.TA1000.Tbt12
{
    public class Tumbler : MonoBehaviour
    {
        [SerializeField]
        private float _fromAngle;

        [SerializeField]
        private float _toAngle = 30f;

        /// <summary>
        /// Tilts the tumbler from _fromAngle at 0 to _toAngle at 1.
        /// </summary>
        public void Set(float value)
        {
            transform.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(_fromAngle, _toAngle, value));
        }
    }
}
