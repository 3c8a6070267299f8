using System;
using UnityEngine;

namespace Abandoned.Cola
{
    /// <summary>
    /// A serializable id; its Value keys the component in the save files. A new one is unique
    /// until the scene sets the saved one.
    /// </summary>
    [Serializable]
    public class UniqueId
    {
        [SerializeField]
        private string value = Guid.NewGuid().ToString();

        public string Value
        {
            get => value;
            set => this.value = value;
        }
    }
}
