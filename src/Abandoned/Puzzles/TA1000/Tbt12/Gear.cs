using UnityEngine;

namespace Abandoned.Puzzles.TA1000.Tbt12
{
    public class Gear : MonoBehaviour
    {
        [SerializeField]
        private float _offset;

        /// <summary>
        /// Turns the gear to the angle in degrees from its rest angle _offset.
        /// </summary>
        public void Rotate(float angle)
        {
            transform.localEulerAngles = new Vector3(0, 0, _offset + angle);
        }
    }
}
