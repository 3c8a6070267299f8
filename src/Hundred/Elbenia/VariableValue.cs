/*
 * Holds a stored value, optionally randomized at Start, and follows input every frame when one is
 * assigned. Writes wrap into 0..1 when cycle is set and are clamped when clamp is set.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class VariableValue : Value {
        [SerializeField]
        private float value;

        [SerializeField]
        private Value input;

        [SerializeField]
        private bool randomize;

        [SerializeField]
        private bool cycle;

        [SerializeField]
        private bool clamp = true;

        public void Start() {
            if ( randomize ) {
                value = Random.Range( 0, 1f );
            }
            this.SetValue( value );
        }

        private void Update() {
            if ( input != null ) {
                SetValue( input.Get() );
            }
        }

        public override float GetValue() {
            return value;
        }

        public override void SetValue(float value) {
            // Example with cycle: 2.3 becomes 0.3, and -1.25 becomes -0.25 and then 0.75. Values
            // from -1 to 1 skip the modulo, so -0.5 becomes 0.5.
            this.value = cycle ? ( value > 1 || value < -1 ? value % 1 : value ) : value;
            if ( cycle && this.value < 0 ) {
                this.value += 1;
            }
            if ( clamp ) {
                this.value = Mathf.Clamp( this.value, 0, 1 );
            }
        }
    }
}
