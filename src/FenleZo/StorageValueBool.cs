/*
 * Exposes a StorageValue as a bool: value reads and writes PlayerPrefs at once, while temp_value
 * edits a copy that Publish stores and Reset discards.
 */
namespace FenleZo {
    public class StorageValueBool : StorageValue {
        public StorageValueBool (string id) : base (Type.Bool, id) {}

        public bool value {
            get {
                return value_bool;
            }
            set {
                value_bool = value;
            }
        }

        public bool temp_value {
            get {
                return temp_value_bool;
            }
            set {
                temp_value_bool = value;
            }
        }
    }
}
