using System;
using UnityEngine;

namespace Abandoned.Cola.Components
{
    /// <summary>
    /// Shows one of its named sprites; the saves store the name by guid.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class MultivariantSprite : MonoBehaviour
    {
        [Serializable]
        public struct Variant
        {
            public string name;
            public Sprite sprite;
        }

        public UniqueId guid = new UniqueId();

        [SerializeField]
        private Variant[] _variants = new Variant[0];

        [SerializeField]
        private string _current;

        public string CurrentSprite => _current;

        /// <summary>
        /// An unknown name changes nothing.
        /// </summary>
        public void SetMultivariantState(string name)
        {
            foreach (Variant variant in _variants)
            {
                if (variant.name == name)
                {
                    GetComponent<SpriteRenderer>().sprite = variant.sprite;
                    _current = name;
                    return;
                }
            }
        }
    }
}
