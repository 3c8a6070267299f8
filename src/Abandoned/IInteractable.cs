using UnityEngine;

namespace Abandoned
{
    /// <summary>
    /// Something in a room that a click can hit; InteractManager tries the hit ones by Priority.
    /// </summary>
    public interface IInteractable
    {
        int Priority { get; }

        bool Overlap(Vector2 point);

        void Interact();

        bool ClickCanFallTrough();
    }
}
