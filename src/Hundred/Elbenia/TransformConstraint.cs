using System;
using UnityEngine;

namespace Hundred.Elbenia {
    /// <summary>
    /// The box a joint moves in: its local corner (x, y, z) and its extent (width, height, depth).
    /// </summary>
    [Serializable]
    public class TransformConstraint {
        public Transform joint;

        public float x;
        public float y;
        public float z;

        public float width = 1f;
        public float height = 1f;
        public float depth = 1f;
    }
}
