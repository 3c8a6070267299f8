using UnityEngine;
using Zenject;

namespace Abandoned.Cola
{
    /// <summary>
    /// A value that is clicked through InteractManager, over its Collider2D; it registers on every
    /// enable, as Transition does.
    /// </summary>
    public abstract class AbstractInteractable : AbstractValue, IInteractable
    {
        [SerializeField]
        private int _priority;

        [SerializeField]
        private bool _clickCanFallTrough;

        [Inject]
        private AbandonedSignal.RegisterInteractable _registerInteractable;

        private Collider2D _collider;

        public int Priority => _priority;

        private void OnEnable()
        {
            if (_collider == null)
            {
                _collider = GetComponent<Collider2D>();
            }

            // Not injected when made outside a scene context, then it cannot be clicked.
            if (_registerInteractable != null)
            {
                _registerInteractable.Fire(this);
            }
        }

        public virtual bool Overlap(Vector2 point)
        {
            return _collider != null && _collider.OverlapPoint(point);
        }

        public virtual bool ClickCanFallTrough()
        {
            return _clickCanFallTrough;
        }

        public abstract void Interact();
    }
}
