using System;

namespace Abandoned.Items
{
    /// <summary>
    /// Identifies a kind of item by its uid; two item types are the same item when their uids match.
    /// </summary>
    [Serializable]
    public struct ItemType
    {
        public string Uid;

        public ItemType(string uid)
        {
            Uid = uid;
        }

        public bool Is(ItemType other)
        {
            return Uid == other.Uid;
        }

        public override string ToString()
        {
            return Uid;
        }
    }

    public static class Item
    {
        /// <summary>
        /// The empty item: empty cells and slots whose item was never set hold it.
        /// </summary>
        public static readonly ItemType None = new ItemType("null");
    }
}
