using UnityEngine;
using Zenject;

namespace Abandoned.Cola
{
    /// <summary>
    /// A saved number of a room. Subclasses fire SaveValue with themselves when it changes; the
    /// saves key it by guid.
    /// </summary>
    public abstract class AbstractValue : MonoBehaviour, IValue
    {
        public UniqueId guid = new UniqueId();

        [Inject]
        protected AbandonedSignal.SaveValue SaveValue;

        public abstract double Value { get; set; }
    }
}
