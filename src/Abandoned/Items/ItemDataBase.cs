using System;
using System.Linq;
using UnityEngine;

namespace Abandoned.Items
{
    /// <summary>
    /// The episode's items (icon and flags) and the pairs that combine into a new item.
    /// </summary>
    [CreateAssetMenu(fileName = "ItemDataBase", menuName = "Abandoned/ItemDataBase")]
    public class ItemDataBase : ScriptableObject
    {
        [Serializable]
        public class Data
        {
            public ItemType Type;
            public Sprite Icon;

            /// <summary>
            /// Keys go to the key cells; their uid must be "key" followed by a number.
            /// </summary>
            public bool key;

            /// <summary>
            /// Using an infinite item keeps it in the inventory.
            /// </summary>
            public bool Infinite;
        }

        [Serializable]
        public class Recipe
        {
            public ItemType A;
            public ItemType B;
            public ItemType Result;
        }

        [SerializeField]
        public Data[] Items = new Data[0];

        [SerializeField]
        public Recipe[] Recipes = new Recipe[0];

        /// <summary>
        /// The item's data, or null when the item is not listed.
        /// </summary>
        public Data Get(ItemType item)
        {
            return Items.FirstOrDefault(x => x.Type.Is(item));
        }

        /// <summary>
        /// The result of a listed pair in either order, else Item.None.
        /// </summary>
        public ItemType Combine(ItemType a, ItemType b)
        {
            var recipe = Recipes.FirstOrDefault(x => (x.A.Is(a) && x.B.Is(b)) || (x.A.Is(b) && x.B.Is(a)));
            return recipe == null ? Item.None : recipe.Result;
        }
    }
}
