/*
 * Exposes a StorageValue as a string: value reads and writes PlayerPrefs at once, while temp_value
 * edits a copy that Publish stores and Reset discards.
 */
using UnityEngine;

namespace FenleZo {
    public class StorageValueString : StorageValue {
        public StorageValueString (string id) : base (Type.String, id) {}

        public string value {
            get {
                return value_string;
            }
            set {
                value_string = value;
            }
        }

        public string temp_value {
            get {
                return temp_value_string;
            }
            set {
                temp_value_string = value;
            }
        }
    }
}
