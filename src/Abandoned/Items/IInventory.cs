namespace Abandoned.Items
{
    public interface IInventory
    {
        /// <summary>
        /// The selected item, or Item.None.
        /// </summary>
        ItemType Selected { get; }

        bool Put(ItemType value);
        void Select(ItemType value);
        int Count(ItemType value);
        void Remove(ItemType value, bool forceRemove = false);
        bool Contains(ItemType value);
        bool Combine(ItemType a, ItemType b);
        void Clear();
        void Deselect();
    }
}
