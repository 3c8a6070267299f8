/*
 * Abstract base of the value nodes. Subclasses implement GetValue and SetValue, and Get forwards
 * to GetValue unless it is overridden.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public abstract class Value : MonoBehaviour {

        public abstract void SetValue(float value);

        public virtual float Get() {
            return GetValue();
        }

        public abstract float GetValue();
    }
}
