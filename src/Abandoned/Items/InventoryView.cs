using System;
using Abandoned.Audio;
using Abandoned.Helpers;
using FenleZo;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Abandoned.Items
{
    /// <summary>
    /// The inventory panel: "Items" holds the regular cells (in its "Container") and their items,
    /// "Poach" the key cells; a toggle button opens and closes Items, a poach button opens and
    /// closes Poach.
    /// </summary>
    public class InventoryView : Singleton<InventoryView>
    {
        /// <summary>
        /// Set from the view's isInverseOrder when the inventory is built.
        /// </summary>
        public static bool IsInverseOrder;

        /// <summary>
        /// Shows the regular cells in reverse order.
        /// </summary>
        public bool isInverseOrder;

        [SerializeField] private Button _toggle;
        [SerializeField] private Button _poach;

        [Inject] private InventoryInstaller.Settings _settings;

        private bool _isOpen = true;
        private bool _isPoach;
        private bool _hidden;

        public bool IsOpen => _isOpen;
        public bool IsPoach => _isPoach;

        public void Listen(Action onToggle, Action onPoach)
        {
            _toggle.Listen(onToggle);
            _poach.Listen(onPoach);
        }

        /// <summary>
        /// Starts with the items open and the key cells closed.
        /// </summary>
        public void Init()
        {
            _isPoach = false;
            Open(true);
        }

        /// <summary>
        /// Plays the open sound unless silent.
        /// </summary>
        public void Open(bool silent)
        {
            _isOpen = true;
            Apply(silent ? null : _settings.Open);
        }

        public void Close()
        {
            _isOpen = false;
            Apply(_settings.Close);
        }

        public void OpenPoach()
        {
            _isPoach = true;
            Apply(_settings.Open);
        }

        public void ClosePoach()
        {
            _isPoach = false;
            Apply(_settings.Close);
        }

        /// <summary>
        /// Hides the panels and buttons but keeps this object active and the open state, which
        /// ForceShow brings back.
        /// </summary>
        public void ForceHide()
        {
            _hidden = true;
            Apply(null);
        }

        public void ForceShow()
        {
            _hidden = false;
            Apply(null);
        }

        /// <summary>
        /// Shows each panel by its state, then plays the sound if any.
        /// </summary>
        private void Apply(AudioClip sound)
        {
            transform.Find("Items").gameObject.SetActive(_isOpen && !_hidden);
            transform.Find("Poach").gameObject.SetActive(_isPoach && !_hidden);
            _toggle.gameObject.SetActive(!_hidden);
            _poach.gameObject.SetActive(!_hidden);

            if (sound != null)
            {
                AudioManager.Play(sound);
            }
        }
    }
}
