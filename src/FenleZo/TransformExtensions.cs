using UnityEngine;

namespace FenleZo {
    public static class TransformExtensions {
        /// <summary>
        /// The names from the root down, e.g. "Map/Locations/Hall", for log lines.
        /// </summary>
        public static string GetObjectPath(this Transform transform) {
            string path = transform.name;

            for (Transform parent = transform.parent; parent != null; parent = parent.parent) {
                path = parent.name + "/" + path;
            }

            return path;
        }
    }
}
