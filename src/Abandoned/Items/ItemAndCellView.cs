using System;
using Abandoned.Controllers;
using DG.Tweening;
using Hundred;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Abandoned.Items
{
    /// <summary>
    /// The view of one inventory cell (its slot in the panel) and of the item it holds, which is
    /// dragged or flies back onto its cell.
    /// </summary>
    public class ItemAndCellView : MonoBehaviour, IOnDragging
    {
        [Serializable]
        public class CellView
        {
            /// <summary>
            /// Moved under the panel's "Container".
            /// </summary>
            public RectTransform root;

            /// <summary>
            /// Shown while the cell's item is selected.
            /// </summary>
            public GameObject selection;
        }

        [Serializable]
        public class ItemView
        {
            /// <summary>
            /// Moved under the panel, above the cells; hidden while the cell is empty.
            /// </summary>
            public RectTransform root;

            public Image icon;
            public Text quantity;

            /// <summary>
            /// Sends the item's pointer events to the item's controller.
            /// </summary>
            public DragAndDrop dragAndDrop;

            /// <summary>
            /// The tutorial pointer, hidden unless a tutorial shows it.
            /// </summary>
            public Transform currentTutor;
        }

        public CellView cellView;
        public ItemView itemView;

        /// <summary>
        /// Offset from one cell to the next in its Container, standing in for a layout group; the
        /// cells keep the positions they get when it is zero.
        /// </summary>
        [SerializeField] private Vector2 _cellStep = new Vector2(110, 0);

        [SerializeField] private float _flyDuration = 0.5f;

        [Inject] private InputController _inputController;
        [Inject] private ItemDataBase _items;

        private Cell _cell;
        private bool _dragging;
        private bool _placed;

        public bool OnMouse => true;

        public void Initialize(Transform parent, Cell cell, DragAndDropSignals signals)
        {
            _cell = cell;

            cellView.root.SetParent(parent.Find("Container"), false);
            itemView.root.SetParent(parent, false);
            itemView.dragAndDrop.Listen(signals);
            itemView.currentTutor.gameObject.SetActive(false);
        }

        public void Refresh()
        {
            var data = _cell.IsEmpty() ? null : _items.Get(_cell.Thing);

            itemView.root.gameObject.SetActive(!_cell.IsEmpty());
            itemView.icon.sprite = data == null ? null : data.Icon;
            itemView.quantity.text = _cell.Quantity > 1 ? _cell.Quantity.ToString() : string.Empty;
            cellView.selection.SetActive(_cell.Selected);
        }

        /// <summary>
        /// Puts the cell in its place by its order in the Container and, unless the item is
        /// dragged, sends the item back onto it: at once the first time, else flying.
        /// </summary>
        public void Reposition()
        {
            if (_cellStep != Vector2.zero)
            {
                cellView.root.localPosition = _cellStep * cellView.root.GetSiblingIndex();
            }

            if (_dragging)
            {
                return;
            }

            itemView.root.DOKill();

            if (_placed)
            {
                itemView.root.DOMove(cellView.root.position, _flyDuration);
            }
            else
            {
                itemView.root.position = cellView.root.position;
                _placed = true;
            }
        }

        /// <summary>
        /// Puts the item over the world position it was picked up at, so that the next Reposition
        /// flies it to its cell.
        /// </summary>
        public void Set(Vector2 position)
        {
            Vector2 screen = Camera.main.WorldToScreenPoint(position);
            itemView.root.DOKill();
            itemView.root.position = screen;
            _placed = true;
        }

        /// <summary>
        /// The item follows the pointer and lets the pointer through to the cells below it; its cell
        /// shows the selection that the drag starts with.
        /// </summary>
        public void OnStartDragging()
        {
            _dragging = true;
            Refresh();
            itemView.root.DOKill();
            CatchPointer(false);
            _inputController.Drag(this);
        }

        public void OnDragging(Vector2 position)
        {
            if (_dragging)
            {
                itemView.root.position = position;
            }
        }

        public void OnEndDragging()
        {
            _dragging = false;
            CatchPointer(true);
        }

        private void CatchPointer(bool value)
        {
            foreach (var graphic in itemView.root.GetComponentsInChildren<Graphic>(true))
            {
                graphic.raycastTarget = value;
            }
        }
    }
}
