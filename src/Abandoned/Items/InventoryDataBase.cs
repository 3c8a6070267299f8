using System;
using System.Linq;
using FenleZo.Abandoned.Model.Managers;
using Zenject;

namespace Abandoned.Items
{
    /// <summary>
    /// The inventory's cells, saved with JsonUtility: Size regular cells, then the key cells, where
    /// the key "keyN" goes to cell Size + N.
    /// </summary>
    [Serializable]
    public class InventoryDataBase
    {
        public Cell[] Cells;
        public int Size;

        /// <summary>
        /// For JsonUtility.
        /// </summary>
        public InventoryDataBase()
        {
        }

        [Inject]
        public InventoryDataBase(InventoryInstaller.Settings settings)
        {
            Size = settings.Size;
            Cells = new Cell[settings.Size + settings.Keys];

            for (int x = 0, l = Cells.Length; x < l; x++)
            {
                Cells[x] = new Cell(x >= Size);
            }
        }

        public int Length => Cells.Length;

        /// <summary>
        /// The selected cell, or null.
        /// </summary>
        public Cell Selected => Cells.FirstOrDefault(x => x.Selected);

        public Cell Find(ItemType item)
        {
            return Cells.FirstOrDefault(x => x.Contains(item));
        }

        public void Clear()
        {
            foreach (var cell in Cells)
            {
                cell.Remove(cell.Quantity);
            }
        }

        /// <summary>
        /// Reads the scene's inventory file, takes the saved cells when there is one (the cell
        /// layout stays the one of the settings), then calls back.
        /// </summary>
        public void Load(Action onLoaded)
        {
            SavesManager.Instance.LoadInventory(() =>
            {
                var saved = SavesManager.Instance.GetInventoryDb();

                if (saved != null && saved.Cells != null)
                {
                    for (int x = 0, l = Math.Min(Length, saved.Cells.Length); x < l; x++)
                    {
                        Cells[x].Put(saved.Cells[x].Thing, saved.Cells[x].Quantity);
                        Cells[x].Selected = false;
                    }
                }

                onLoaded();
            });
        }

        /// <summary>
        /// Hands the cells to the saves; they are written at the next SaveProgress.
        /// </summary>
        public void Save()
        {
            SavesManager.Instance.SaveInventory(this);
        }
    }
}
