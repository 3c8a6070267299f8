/*
 * Scene click target that fires the inventory's OnUse signal: once at start, after SavesManager
 * reports that saves are loaded, and again on every pointer click on this object. The injected
 * signal must be in place before Start, since both paths fire it.
 */
using System.Collections;
using System.Collections.Generic;
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Abandoned.Items
{
    public class DropZone : MonoBehaviour, IPointerClickHandler
    {
        [Inject]
        private InventorySignal.OnUse _onUse;

        public void OnPointerClick(PointerEventData eventData)
        {
            _onUse.Fire();
        }

        public void Start()
        {
            StartCoroutine(InitDropZone());
        }
        
        private IEnumerator InitDropZone()
        {
            // Waits until the end of each frame and checks again, so the signal is never fired
            // before loading completes.
            while (!SavesManager.Instance.IsLoaded)
            {
                yield return new WaitForEndOfFrame();
            }
            
            _onUse.Fire();
        }
    }
}
