/*
 * Reports the share of listed objects whose own active flag equals checkIs, from 0 to 1. Writes
 * are ignored.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class ActiveBundle : Value {
        [SerializeField]
        private GameObject[] objects;

        [SerializeField]
        private bool checkIs = true;

        public override float GetValue() {
            float result = 0f;
            // An empty array uses divisor 1, so the loop adds nothing and the result is 0.
            float add = 1f / (( objects.Length > 0 ) ? objects.Length : 1f);
            for ( int i = 0, c = objects.Length; i < c; i++ ) {
                result += objects[i].activeSelf == checkIs ? add : 0f;
            }
            return result;
        }

        public override void SetValue(float value) {

        }
    }
}
