/*
 * Cell-based inventory over InventoryDataBase that stacks, places, selects, counts, removes and
 * combines items, with ItemDataBase supplying the key and Infinite flags and the combination
 * recipes. Item.None means "no item" throughout: it is never stored, Count returns 0 for it, and
 * selecting or removing it throws. The selection lives only in the Selected flag of the cells, and
 * the Selected property reads it back through _db.Selected. Combine chains Remove and Put, so a
 * successful combination consumes one unit of each ingredient (unless the item is Infinite) and
 * clears the selection.
 */
using System;
using JetBrains.Annotations;
using Zenject;

namespace Abandoned.Items
{
    [UsedImplicitly]
	public class AbandonedInventory : IInventory
    {
        private readonly InventoryDataBase _db;
        private readonly ItemDataBase _items;

        [Inject]
        public AbandonedInventory(InventoryDataBase db, ItemDataBase items)
        {
            _db = db;
            _items = items;
        }

        public ItemType Selected
        {
            get
            {
                // _db.Selected yields a cell or null, and null maps to Item.None so callers can
                // compare with Is instead of checking for null.
                var selected = _db.Selected;
                return selected == null ? Item.None : selected.Thing;
            }
        }

        public bool Put(ItemType value)
        {
            if (value.Is(Item.None))
            {
                return false;
            }

            // The first pass stacks: a cell that already holds this item gets one more unit, so
            // items added through Put keep a single cell per item type.
            for (int x = 0, l = _db.Length; x < l; x++)
            {
                if (_db.Cells[x].Contains(value))
                {
                    _db.Cells[x].Add(1);
                    return true;
                }
            }

            // Key items go to a fixed slot made by adding the digits left after removing "key"
            // from the Uid to _db.Size. For example, Uid "key3" with Size 12 lands in cell 15.
            // int.Parse throws if the remainder is not an integer.
            if (_items.Get(value).key)
            {
                _db.Cells[_db.Size + int.Parse(value.Uid.Replace("key", string.Empty))].Put(value, 1);
                return true;
            }
            
            // Otherwise the first empty cell takes one unit, and false means no cell was empty.
            for (int x = 0, l = _db.Length; x < l; x++)
            {
                if (_db.Cells[x].IsEmpty())
                {
                    _db.Cells[x].Put(value, 1);
                    return true;
                }
            }
            
            return false;
        }

        public void Select(ItemType value)
        {
            // When value is None the loop is skipped and selected stays false, so the call throws
            // without touching the existing cell flags.
            bool selected = false;

            if (!value.Is(Item.None))
            {
                // Every cell's flag is rewritten, which clears any previous selection in the same
                // pass.
                for (int x = 0, l = _db.Length; x < l; x++)
                {
                    if (_db.Cells[x].Contains(value))
                    {
                        _db.Cells[x].Selected = true;
                        selected = true;
                    }
                    else
                    {
                        _db.Cells[x].Selected = false;
                    }
                }
            }

            if (!selected)
            {
                throw new Exception(string.Format("No item of \"{0}\" kind in inventory!", value.ToString()));
            }
        }

        public int Count(ItemType value)
        {
            if (!value.Is(Item.None))
            {
                for (int x = 0, l = _db.Length; x < l; x++)
                {
                    if (_db.Cells[x].Contains(value))
                    {
                        // Only the first matching cell is read, which fits Put keeping one stack
                        // per item.
                        return _db.Cells[x].Quantity;
                    }
                }
            }
            
            return 0;
        }

        public void Remove(ItemType value, bool forceRemove = false)
        {
            if (!value.Is(Item.None))
            {
                for (int x = 0, l = _db.Length; x < l; x++)
                {
                    if (_db.Cells[x].Contains(value))
                    {
                        // Infinite items keep their quantity unless forceRemove is set, but the
                        // selection is cleared either way.
                        if (!_items.Get(value).Infinite || forceRemove)
                        {
                            _db.Cells[x].Remove(1);
                        }

                        Deselect();
                        return;
                    }
                }
            }
            
            throw new Exception(string.Format("No item of \"{0}\" kind in inventory!", value.ToString()));
        }

        public bool Contains(ItemType value)
        {
            if (value.Is(Item.None))
            {
                return false;
            }

            for (int x = 0, l = _db.Length; x < l; x++)
            {
                if (_db.Cells[x].Contains(value))
                {
                    return true;
                }
            }

            return false;
        }

        public bool Combine(ItemType a, ItemType b)
        {
            if (a.Is(Item.None) || b.Is(Item.None))
            {
                return false;
            }

            var result = _items.Combine(a, b);

            if (result.Is(Item.None))
            {
                return false;
            }

            // Remove throws if either ingredient is absent. The result is added only after both
            // units are taken, and Remove has already cleared the selection.
            Remove(a);
            Remove(b);
            Put(result);

            return true;
        }

        public void Clear()
        {
            _db.Clear();
        }

        public void Deselect()
        {
            // Does nothing when no cell is selected.
            var cell = _db.Selected;

            if (cell != null)
            {
                cell.Selected = false;
            }
        }
    }
}
