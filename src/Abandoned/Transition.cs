/*
 * Clickable area inside a location that sends the player to a named destination. Interact runs
 * BeforeInteract, marks the transition as used by setting Value to 1, fires the Translate signal
 * with the destination and kind, and then runs OnInteract. InteractInstant does the same but
 * always requests TransitionType.Instant and skips the tutorial check. On enable the component
 * caches its Collider2D, registers itself through RegisterInteractable when that signal was
 * injected, and resets Value to 0. Create, Rectangle, SetKind and SetAudio chain together to build
 * transitions from code.
 */
using Abandoned.Cola;
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Abandoned
{
    public class Transition : AbstractValue, IInteractable
    {
        public UnityEvent OnInteract;

        public UnityEvent BeforeInteract;

        /// <summary>
        /// When set, BeforeInteract still runs but no translation happens.
        /// </summary>
        public bool skipInteract = false;
            
        [SerializeField]
        private string destination;

        public int sceneId;

        [SerializeField] private int _priority = 100;

        public int Priority => _priority;

        public bool ClickCanFallTrough() => _clickCanFallTrough;

        [SerializeField]
        private TransitionType kind;

        [SerializeField]
        private bool _clickCanFallTrough;

        public TransitionType Kind => kind;

        [SerializeField]
        private TransitionAudio audio;

        public TransitionAudio Audio => audio;

        private Collider2D _collider;

        /// <summary>
        /// Expects the hierarchy Location &gt; Transitions &gt; this transition, and returns null
        /// when the grandparent has no Location.
        /// </summary>
        public Location Location => transform.parent.parent.GetComponent<Location>();

        [Inject] private AbandonedSignal.RegisterInteractable _registerInteractable;
        [Inject] private AbandonedSignal.Translate _translate;

        public bool Overlap(Vector2 point)
        {
            return _collider.OverlapPoint(point);
        }

        private void OnEnable()
        {
            if (_collider == null)
            {
                _collider = GetComponent<Collider2D>();
            }
            
            // When the signal was not injected, only the collider is cached and Value is left as
            // it is.
            if (_registerInteractable != null)
            {
                _registerInteractable.Fire(this);
                Value = 0;
            }
        }

        private void OnDrawGizmos()
        {
            if (_collider == null)
            {
                OnEnable();
            }

            var bounds = _collider.bounds;
            // The outline colour shows whether a destination is set.
            Gizmos.color = string.IsNullOrEmpty(destination) ? Constants.AREA_EMPTY : Constants.AREA_ACTIVE;
            Gizmos.DrawWireCube(bounds.center, bounds.size);
        }

        public void Interact()
        {
            // A swipe does not count as an interaction.
            if (GestureManager.Instance.IsSwiping)
            {
                return;
            }

            if (GlobalContext.Instance.isTutorTa3Active)
            {
                return;
            }

            BeforeInteract.Invoke();

            if (skipInteract)
            {
                return;
            }

            // Value 1 marks this transition as used, and Location.OnEnable resets it to 0.
            Value = 1;

            _translate.Fire(this, destination, kind);
            
            OnInteract.Invoke();
        }

        public void InteractInstant()
        {
            if (GestureManager.Instance.IsSwiping)
            {
                return;
            }

            BeforeInteract.Invoke();

            if (skipInteract)
            {
                return;
            }

            Value = 1;
            
            _translate.Fire(this, destination, TransitionType.Instant);
            
            OnInteract.Invoke();
        }

        public override double Value { get; set; }

        public Transition Rectangle(TransitionType kind, float x, float y, float width, float height)
        {
            OnEnable();

            // The condition holds whether or not a collider exists, so any existing collider is
            // destroyed and a new trigger BoxCollider2D is added on each call; the cast below then
            // always succeeds.
            if (_collider != null || !(_collider is BoxCollider2D))
            {
                if (_collider != null)
                {
                    Destroy(_collider);
                }

                _collider = gameObject.AddComponent<BoxCollider2D>();
                _collider.isTrigger = true;
            }

            BoxCollider2D collider = (BoxCollider2D) _collider;
            // Offset and size are in the collider's local space.
            collider.offset = new Vector2(x, y);
            collider.size = new Vector2(width, height);

            this.kind = kind;

            return this;
        }

        public static Transition Create(string name, Transform root)
        {
            var transition = new GameObject(name).AddComponent<Transition>();
            // With worldPositionStays false, the new object's local transform is kept relative to
            // root.
            transition.transform.SetParent(root, false);
            return transition;
        }

        public Transition SetKind(TransitionType kind)
        {
            this.kind = kind;
            return this;
        }

        public Transition SetAudio(TransitionAudio audio)
        {
            this.audio = audio;
            return this;
        }
    }
}
