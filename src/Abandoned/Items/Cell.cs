using System;

namespace Abandoned.Items
{
    /// <summary>
    /// One inventory slot: an item and how many of it; a cell whose quantity reaches 0 is empty
    /// again.
    /// </summary>
    [Serializable]
    public class Cell
    {
        public ItemType Thing = Item.None;
        public int Quantity;
        public bool Selected;
        public bool IsKey;

        public Cell()
        {
        }

        public Cell(bool isKey)
        {
            IsKey = isKey;
        }

        public bool Contains(ItemType item)
        {
            return !IsEmpty() && Thing.Is(item);
        }

        public void Add(int count)
        {
            Quantity += count;
        }

        public void Put(ItemType item, int count)
        {
            Thing = item;
            Quantity = count;

            if (IsEmpty())
            {
                Remove(0);
            }
        }

        public void Remove(int count)
        {
            Quantity -= count;

            if (Quantity <= 0)
            {
                Quantity = 0;
                Thing = Item.None;
                Selected = false;
            }
        }

        public bool IsEmpty()
        {
            return Quantity <= 0;
        }
    }
}
