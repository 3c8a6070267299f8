using UnityEngine;

namespace Hundred {
    /// <summary>
    /// A dragged object that InputController feeds each frame, with the raw pointer when OnMouse
    /// is set, else with the pointer in world space.
    /// </summary>
    public interface IOnDragging {
        bool OnMouse { get; }

        void OnDragging(Vector2 position);
    }
}
