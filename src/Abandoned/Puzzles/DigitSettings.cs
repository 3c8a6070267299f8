/*
 * Asset holding the digit sprites that DigitDisplay picks by value modulo the array length.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Abandoned.Puzzles
{
    [CreateAssetMenu(fileName = "DigitsSettings", menuName = "Abandoned/Digit Settings", order = 0)]
    public class DigitSettings : ScriptableObject
    {
        public Sprite[] Numbers;
    }
}
