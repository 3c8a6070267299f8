using UnityEngine;

namespace Hundred.Elbenia {
    public class NameValue : Value {
        [SerializeField]
        private string path;

        private Value value;

        /// <summary>
        /// Reads give 0 and writes are ignored while no Value was found at path.
        /// </summary>
        public override float GetValue() {
            if ( value == null ) {
                return 0;
            }
            return value.Get();
        }

        public override void SetValue(float value) {
            if ( this.value != null ) {
                this.value.SetValue( value );
            }
        }

        private void Start() {
            value = GameObject.Find( path )?.GetComponent<Value>();
        }
    }
}
