/*
 * Turns pointer input on one inventory cell into inventory operations. A click selects the item
 * and starts dragging, a click or drop onto another item tries a combination, and stopping the
 * drag releases it. InventoryController creates it through Factory and must call Initialize first,
 * since every method reads _cell. The _dragging flag is kept in step with the cell's Selected
 * flag: Refresh ends a drag whose cell has lost its selection, and Free clears both, releases the
 * view from InputController and redraws.
 */
using Abandoned.Audio;
using Abandoned.Controllers;
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using Zenject;

namespace Abandoned.Items
{
    public class ItemController
    {
        private InventoryController inventoryController;
        private Cell _cell;
        /// <summary>
        /// True from a drag start or click pick-up until Free runs.
        /// </summary>
        private bool _dragging;

        private readonly ItemAndCellView _itemAndCell;
        private readonly IInventory _inventory;
        private readonly InventoryInstaller.Settings _settings;
        private readonly InputController _inputController;
        private readonly InventorySignal.OnUse _onUse;

        public ItemController(ItemAndCellView itemAndCell, IInventory inventory, 
            InventoryInstaller.Settings settings, InputController inputController, InventorySignal.OnUse onUse)
        {
            _itemAndCell = itemAndCell;
            _inventory = inventory;
            _settings = settings;
            _inputController = inputController;
            _onUse = onUse;
        }

        public Cell cell => _cell;

        public void Initialize(InventoryController inventoryController, Transform parent, Cell cell)
        {
            this.inventoryController = inventoryController;
            _cell = cell;
            
            // Drag start, drag stop, click and drop route back to this controller, while the
            // per-frame dragging callback goes straight to the view.
            _itemAndCell.Initialize(parent, cell, new DragAndDropSignals(
                OnStartDrag, 
                OnStopDrag, 
                OnClick,
                _itemAndCell.OnDragging, 
                OnDrop
            ));
        }

        /// <summary>
        /// Compares item types, so two cells holding the same type count as a match.
        /// </summary>
        public bool Is(Cell cell)
        {
            return _cell.Thing.Is(cell.Thing);
        }

        public bool Is(ItemType thing)
        {
            return _cell.Thing.Is(thing);
        }

        public void Set(Vector2 position)
        {
            _itemAndCell.Set(position);
        }

        public void Refresh()
        {
            // A drag is cancelled when something else has cleared the selection, for example OnUse
            // deselecting after a combination. Free sets _dragging to false before calling Refresh
            // again, so the recursion stops after one level.
            if (_dragging && !_cell.Selected)
            {
                Free();
            }

            _itemAndCell.Refresh();
        }

        public void Reposition()
        {
            _itemAndCell.Reposition();
        }

        public void OnClick(Vector2 position)
        {
            if (BlockInputManager.Instance.IsBlocked)
            {
                return;
            }

            // Clicks are ignored during a drag, which ends through OnStopDrag instead.
            if (_dragging)
            {
                return;
            }
            
            // During the tutorial only the item whose Uid equals tutorItemName responds, and it
            // notifies the tutorial first.
            if (GlobalContext.Instance.isTutorTa3Active)
            {
                if (GlobalContext.Instance.tutorItemName == cell.Thing.Uid)
                {
                    FenleZo.Abandoned.Tutorial.TutorialTa3.Instance.ItemSelected();
                }
                else
                {
                    return;
                }
            }

            // With nothing selected, this item is picked up and starts following the pointer.
            if (_inventory.Selected.Is(Item.None))
            {
                AudioManager.Play(_settings.PickUp);
                
                _inventory.Select(_cell.Thing);
                
                _dragging = true;
                _itemAndCell.OnStartDragging();
            }
            else if (_inventory.Combine(_cell.Thing, _inventory.Selected))
            {
                // The selected item combined with this one; OnUse makes InventoryController
                // deselect, refresh and save.
                AudioManager.Play(_settings.Combine);
                _onUse.Fire();
            }
            else
            {
                // No recipe, so the selection switches: inventoryController.Deselect clears the
                // old selection and refreshes every item, which frees the one being dragged. This
                // item is then reset and selected.
                AudioManager.Play(_settings.PickUp);
                
                inventoryController.Deselect();
                Free();
                
                _inventory.Select(_cell.Thing);
                
                _dragging = true;
                _itemAndCell.OnStartDragging();
            }
        }

        /// <summary>
        /// Drag start selects the item without the tutorial filter that OnClick applies.
        /// </summary>
        public void OnStartDrag(Vector2 position)
        {
            if (BlockInputManager.Instance.IsBlocked)
            {
                return;
            }

            _inventory.Select(_cell.Thing);

            _dragging = true;
            _itemAndCell.OnStartDragging();
        }

        public void OnDrop(Vector2 position)
        {
            // With nothing selected, Combine gets Item.None and returns false, so a drop plays the
            // Use sound.
            AudioManager.Play(_inventory.Combine(_cell.Thing, _inventory.Selected) ? _settings.Combine : _settings.Use);
        }

        public void OnStopDrag(Vector2 position)
        {
            if (_dragging)
            {
                Free();
            }
        }

        private void Free()
        {
            // The view is released from input and the drag flag cleared before Refresh, so Refresh
            // does not call Free again.
            _inputController.Release(_itemAndCell);
            _dragging = false;
            _inventory.Deselect();
            _itemAndCell.OnEndDragging();
            Refresh();
            Reposition();
        }

        public void ShowTutor()
        {
            _itemAndCell.itemView.currentTutor.gameObject.SetActive(true);
        }
        
        public void HideTutor()
        {
            _itemAndCell.itemView.currentTutor.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Zenject factory that InventoryController uses to make one controller per cell, with
        /// constructor arguments filled from the container.
        /// </summary>
        public class Factory : Factory<ItemController>
        {
            
        }
    }
}
