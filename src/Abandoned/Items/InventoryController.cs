/*
 * Coordinates the inventory: once InventoryDataBase finishes loading, it builds one ItemController
 * per data cell, wires the view's buttons and the inventory signals to its handlers, and keeps
 * every item view in step with the data through Refresh. Signals drive all changes: pick-up
 * animates the item in from a world position, use clears the selection, and toggle and poach open
 * or close the two panels. Only pick-up and use persist the database with _db.Save. The handlers
 * are subscribed only after loading, and GetItem returns null before then.
 */
using System;
using System.Linq;
using Abandoned.Audio;
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Abandoned.Items
{
    public class InventoryController : IInitializable, IDisposable
    {
        private ItemController[] _items;
        private readonly InventorySignal.OnToggleClick _onToggleClick;
        private readonly InventorySignal.OnPickUp _onPickUp;
        private readonly InventorySignal.OnUse _onUse;
        private readonly InventorySignal.OnPoachClick _onPoach;
        
        private readonly ItemController.Factory _factory;
        private readonly InventoryDataBase _db;
        public InventoryView _view;
        private readonly IInventory _inventory;
        private readonly InventoryInstaller.Settings _settings;

        [Inject]
        public InventoryController(InventoryDataBase db, InventoryView view, IInventory inventory,
            InventoryInstaller.Settings settings, ItemController.Factory factory, 
            InventorySignal.OnToggleClick onToggleClick, InventorySignal.OnPickUp onPickUp, InventorySignal.OnUse onUse, InventorySignal.OnPoachClick onPoach)
        {
            _db = db;
            _view = view;
            _inventory = inventory;
            _settings = settings;
            _factory = factory;

            _onPickUp = onPickUp;
            _onToggleClick = onToggleClick;
            _onUse = onUse;
            _onPoach = onPoach;

            // Publishes this instance globally before Initialize runs, so outside lookups can
            // reach it while _items is still null.
            GlobalContext.Instance.inventoryController = this;
        }

        public void Initialize()
        {
            // All setup is deferred to the callback that Load receives.
            _db.Load(InitializeFinished);
        }
        
        private void InitializeFinished()
        {
            // Item controllers mirror the cells array index for index.
            _items = new ItemController[_db.Cells.Length];

            var poach = _view.transform.Find("Poach");
            var items = _view.transform.Find("Items");
            
            for (int x = 0, l = _db.Cells.Length; x < l; x++)
            {
                _items[x] = _factory.Create();
                // Key cells are parented under the Poach panel, and all others under Items.
                _items[x].Initialize(this, _db.Cells[x].IsKey ? poach : items, _db.Cells[x]);
            }
            
            // View buttons only fire signals, and the matching handlers are subscribed just below,
            // so a button press and a signal fired elsewhere take the same path.
            _view.Listen(_onToggleClick.Fire, _onPoach.Fire);
            _view.Init();
            
            _onPickUp.Listen(OnPickUp);
            _onUse.Listen(OnUse);
            _onToggleClick.Listen(OnToggle);
            _onPoach.Listen(OnPoach);
            
            // Copied into a static field so code without a reference to this view can read the
            // ordering.
            InventoryView.IsInverseOrder = _view.isInverseOrder;
            
            // Moving each child to the front in its original order reverses the list: A, B, C
            // becomes A, B, C, then B, A, C, then C, B, A. The children are collected into an
            // array first because SetAsFirstSibling changes the indices that GetChild reads.
            if (_view.isInverseOrder)
            {
                var container = items.transform.Find("Container");
                var childrens = new Transform[container.childCount];
                
                for(int i = 0; i < childrens.Length; i++)
                {
                    childrens[i] = container.GetChild(i);
                }
                
                for (int i = 0; i < childrens.Length; i++)
                {
                    childrens[i].SetAsFirstSibling();
                }
            }
            
            // The poach container is reversed whenever it exists, whatever isInverseOrder says.
            var containerPoach = poach.transform.Find("Container");

            if (containerPoach)
            {
                var childrens = new Transform[containerPoach.childCount];
                
                for(int i = 0; i < childrens.Length; i++)
                {
                    childrens[i] = containerPoach.GetChild(i);
                }

                for (int i = 0; i < childrens.Length; i++)
                {
                    childrens[i].SetAsFirstSibling();
                }
            }

            Refresh();
        }

        public void Dispose()
        {
            
        }

        private void OnPickUp(ItemType item, Vector3 position)
        {
            // Clears any selection before animating the new item from the pickup position; passing
            // the Vector3 to Set drops its z.
            _inventory.Deselect();
            FindItem(_db.Find(item)).Set(position);
            Refresh();
            
            AudioManager.Play(_settings.PickUp);
            
            _db.Save();
        }
        
        private void OnUse()
        {
            _inventory.Deselect();
            Refresh();
            
            _db.Save();
        }

        public void OnToggle()
        {
            // The sound plays before the block check, so it is heard even when input is blocked
            // and the panel does not change.
            AudioManager.Play(_settings.Use);

            if (BlockInputManager.Instance.IsBlocked)
            {
                return;
            }

            if (_view.IsOpen)
            {
                _view.Close();
                // Closing the panel also drops the selection and refreshes every item.
                Deselect();
            }
            else
            {
                _view.Open(false);
            }
        }

        private void OnPoach()
        {
            AudioManager.Play(_settings.Use);

            // Unlike OnToggle, this toggle does not check BlockInputManager.
            if (_view.IsPoach)
            {
                _view.ClosePoach();
            }
            else
            {
                _view.OpenPoach();
            }
        }

        private ItemController FindItem(Cell cell)
        {
            // Matches by item type, not by cell identity, and returns null when no controller
            // holds that type.
            return _items.FirstOrDefault(t => t.Is(cell));
        }

        private void Refresh()
        {
            // Every item is refreshed before any item is repositioned.
            for (int x = 0, l = _items.Length; x < l; x++)
            {
                _items[x].Refresh();
            }
            
            for (int x = 0, l = _items.Length; x < l; x++)
            {
                _items[x].Reposition();
            }
        }

        public void Deselect()
        {
            _inventory.Deselect();
            Refresh();
        }

        /// <summary>
        /// Linear search by item Uid, returning null when nothing matches or before loading has
        /// finished.
        /// </summary>
        public ItemController GetItem(string name)
        {
            if (_items == null)
            {
                return null;
            }

            for(int i=0;i<_items.Length;i++)
            {
                if(_items[i].cell.Thing.Uid == name)
                {
                    return _items[i];
                }
            }

            return null;
        }
    }
}
