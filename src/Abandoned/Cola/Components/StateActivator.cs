using Elbenia.Components;
using UnityEngine;

namespace Abandoned.Cola.Components
{
    /// <summary>
    /// Shows its targets while the provider value is inside the threshold and hides them
    /// otherwise; the saves check it after a restore.
    /// </summary>
    public class StateActivator : MonoBehaviour
    {
        public UniqueId guid = new UniqueId();

        [SerializeField]
        private AbstractValue _provider;

        [SerializeField]
        private Threshold _threshold = new Threshold();

        [SerializeField]
        private GameObject[] _targets = new GameObject[0];

        /// <summary>
        /// Without a provider the targets are shown.
        /// </summary>
        public void Check()
        {
            bool show = _provider == null || _threshold.In(_provider.Value);

            foreach (GameObject target in _targets)
            {
                if (target != null)
                {
                    target.SetActive(show);
                }
            }
        }
    }
}
