/*
 * Exposes a StorageValue as an int: value reads and writes PlayerPrefs at once, while temp_value
 * edits a copy that Publish stores and Reset discards.
 */
namespace FenleZo {
    public class StorageValueInt : StorageValue {
        public StorageValueInt (string id) : base (Type.Int, id) {}

        public int value {
            get {
                return value_int;
            }
            set {
                value_int = value;
            }
        }

        public int temp_value {
            get {
                return temp_value_int;
            }
            set {
                temp_value_int = value;
            }
        }
    }
}
