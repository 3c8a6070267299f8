/*
 * Wraps a draggable sprite. It forwards drops from its DragAndDrop component to the callback given
 * to Listen, raises its sorting order while held, and answers point-overlap and matching checks
 * for the code that places it.
 */
using System;
using Abandoned.Cola;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3
{
    public class PuzzleElement : MonoBehaviour
    {
        [SerializeField]
        private int _uid;
        
        [SerializeField]
        private Group _group;
        
        private Cola.DragAndDrop _dnd;
        private Collider2D _collider;
        
        public PuzzleElement Other;
        private SpriteRenderer _sprite;

        public enum Group
        {
            None = 0,
            A,
            B,
            C,
            D,
            E,
            F,
            G,
            H,
            I,
            J,
            K,
            L,
            M,
            N,
            O
        }
        
        private Action<PuzzleElement, Vector2> _onDrop;

        private void Awake() {
            Initialize();
        }

        private void Initialize() {
            _dnd = GetComponent<Cola.DragAndDrop>();
            _collider = GetComponent<Collider2D>();
            _sprite = GetComponent<SpriteRenderer>();
        }

        public void Listen(Action<PuzzleElement, Vector2> onDrop) {
            // Runs Initialize again so that Listen also works if it is called before Awake.
            Initialize();
            _onDrop = onDrop;
            _dnd.Listen(OnDrop, OnSelect);
        }

        public void Unlisten() {
            _dnd.Unlisten();
        }

        public void OnSelect() {
            // Draws the held element above resting ones, at sorting order 105 versus 100.
            _sprite.sortingOrder = 105;
        }
        
        public void OnDrop(Vector2 position) {
            _sprite.sortingOrder = 100;
            _onDrop(this, position);
        }

        public bool Overlap(Vector2 position) {
            return _collider.OverlapPoint(position);
        }

        public void Reset() {
            _dnd.Reset();
        }
        
        /// <summary>
        /// True when both group and _uid match. This overloads object.Equals rather than overriding
        /// it, so it is only chosen when the argument's static type is PuzzleElement.
        /// </summary>
        public bool Equals(PuzzleElement element) {
            return Alike(element) && element._uid == this._uid;
        }
        
        /// <summary>
        /// Compares only the group, so different pieces of one group count as alike.
        /// </summary>
        public bool Alike(PuzzleElement element) {
            return element._group == _group;
        }
        
        /// <summary>
        /// Sets the local position, not the world position.
        /// </summary>
        public void Translate(Vector3 mousePosition) {
            transform.localPosition = mousePosition;
        }
    }
}
