using UnityEngine;

namespace Abandoned
{
    public static class Constants
    {
        /// <summary>
        /// Thickness of an edge transition strip in room units.
        /// </summary>
        public const float AREA_DEFAULT_SIZE = 1f;

        /// <summary>
        /// Gizmo colours of a transition without and with a destination.
        /// </summary>
        public static readonly Color AREA_EMPTY = new Color(1f, 0.3f, 0.3f, 0.8f);
        public static readonly Color AREA_ACTIVE = new Color(0.3f, 1f, 0.3f, 0.8f);
    }
}
