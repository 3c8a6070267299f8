/*
 * Passes reads and writes straight through to a TimerInput, reading through its Get method.
 */
namespace Hundred.Elbenia {
    [System.Obsolete]
    public class TimerValue : Value {
        [UnityEngine.SerializeField]
        private TimerInput timer;

        public override float GetValue() {
            return timer.Get();
        }

        public override void SetValue(float value) {
            timer.SetValue( value );
        }
    }
}
