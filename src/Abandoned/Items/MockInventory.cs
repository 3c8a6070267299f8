/*
 * In-memory IInventory backed by a list where each Put appends one entry, so quantity is the
 * number of equal entries rather than a stack count. Most operations pass a message through Trace
 * before acting. Combine always reports failure, and Select silently keeps the old selection for
 * items not held. Remove drops a single entry without touching the selection.
 */
using System;
using System.Collections.Generic;

namespace Abandoned.Items
{
    public class MockInventory : IInventory
    {
        private readonly List<ItemType> _db;
        private ItemType _selected;

        public MockInventory()
        {
            _db = new List<ItemType>();
            _selected = Item.None;
        }

        private static void Trace(string message)
        {
            D.Log("Inventory: " + message);
        }

        public int Count(ItemType uid)
        {
            Trace("Count of " + uid);
            // Count matches entries with Is, while Contains and Remove rely on list equality.
            return _db.FindAll(x => x.Is(uid)).Count;
        }

        public void Remove(ItemType uid, bool forceRemove = false)
        {
            Trace("Remove " + uid);
            _db.Remove(uid);
        }

        public void Select(ItemType uid)
        {
            Trace("Select " + uid);
            if (Contains(uid))
            {
                _selected = uid;
            }
        }

        public bool Contains(ItemType uid)
        {
            Trace("Contains " + uid);
            return _db.IndexOf(uid) != -1; 
        }

        public void Clear()
        {
            Trace("Clear");
            _db.Clear();
        }

        public bool Put(ItemType uid)
        {
            // Item.None is rejected before logging, so rejected puts leave no trace.
            if (Item.None.Is(uid))
            {
                return false;
            }

            Trace("Put " + uid);
            _db.Add(uid);

            return true;
        }

        public void Deselect()
        {
            Trace("Deselect");
            _selected = Item.None;
        }

        public ItemType Selected
        {
            get
            {
                Trace("Return selected");
                return _selected;
            }
        }

        public bool Combine(ItemType a, ItemType b)
        {
            return false;
        }
    }
}
