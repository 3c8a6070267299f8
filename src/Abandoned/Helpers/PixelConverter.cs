/*
 * Holds a single inspector-editable pixel vector and has no behaviour.
 */
using UnityEngine;

namespace Abandoned.Helpers
{
    public class PixelConverter : MonoBehaviour
    {
        [SerializeField] private Vector2 pixels;
    }
}
