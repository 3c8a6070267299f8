/*
 * Follows another value with spring-like motion, advancing one step on each read. Writes go
 * straight to the followed value.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class ValueDamper : Value {
        [SerializeField]
        private Value value;

        [SerializeField]
        private float damper = 0.1f;

        [SerializeField]
        private float friction = 0.1f;

        private float current;

        private float speed;

        public override float GetValue() {
            // Speed gains damper toward the target and then shrinks by the 0.95 factor. Current
            // moves by speed times friction, so it overshoots and swings around the target.
            speed = ( speed + Mathf.Sign( value.Get() - current ) * damper ) * 0.95f;
            current += speed * friction;
            return current;
        }

        public override void SetValue(float value) {
            this.value.SetValue( value );
        }
    }
}
