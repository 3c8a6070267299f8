/*
 * Invokes OnEnableEvent on the first Start and again on every later enable.
 */
using UnityEngine;
using UnityEngine.Events;

namespace FenleZo.Abandoned.Controllers
{
    public class EventLauncher : MonoBehaviour
    {
        public UnityEvent OnEnableEvent;

        private bool isStarted;

        private void Start()
        {
            OnEnableEvent.Invoke();
            isStarted = true;
        }

        private void Update()
        {
        }
        
        private void OnEnable()
        {
            // OnEnable runs before Start on first activation, so this guard keeps that first call
            // from firing twice.
            if (isStarted)
            {
                OnEnableEvent.Invoke();                
            }
        }
    }
}
