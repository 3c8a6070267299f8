/*
 * Subclasses expose value, which reads and writes PlayerPrefs, and temp_value, which edits a
 * working copy that is stored only when Publish is called. is_value_changed decides where reads of
 * value come from: while it is false they return the cached copy, and after an edit they go back
 * to PlayerPrefs. Reset reloads the copy from PlayerPrefs, and Publish writes the copy only when
 * it differs from what is stored.
 */
using UnityEngine;

namespace FenleZo {
    /// <summary>
    /// A PlayerPrefs value under a "fenlezo." key, with a temporary copy that Publish writes and
    /// Reset reloads.
    /// </summary>
    public class StorageValue {
        /// <summary>
        /// Every id gets this prefix, so id "volume" is stored under "fenlezo.volume".
        /// </summary>
        const string PREFIX = "fenlezo.";
        public enum Type { String, Int, Bool };
        private Type type;
        private string id;
        /// <summary>
        /// False means the temp copy matches storage, letting the value_* getters skip PlayerPrefs;
        /// each temp setter sets it to true.
        /// </summary>
        private bool is_value_changed;

        private int _temp_value_int;
        private string _temp_value_string;
        private bool _temp_value_bool;

        public StorageValue(Type type, string id) {
            this.type = type;
            this.id = PREFIX + id;
            // The copy holds the stored value from construction on.
            Reset();
        }

        protected int temp_value_int {
            get {
                return _temp_value_int;
            }
            set {
                _temp_value_int = value;
                is_value_changed = true;
            }
        }

        protected string temp_value_string {
            get {
                return _temp_value_string;
            }
            set {
                _temp_value_string = value;
                is_value_changed = true;
            }
        }

        protected bool temp_value_bool {
            get {
                return _temp_value_bool;
            }
            set {
                _temp_value_bool = value;
                is_value_changed = true;
            }
        }

        public void Reset() {
            // Forces the value_* getters below to read PlayerPrefs instead of returning the
            // current copy.
            is_value_changed = true;
            switch (type) {
                case Type.Int:
                    _temp_value_int = value_int;
                    break;
                case Type.String:
                    _temp_value_string = value_string;
                    break;
                case Type.Bool:
                    _temp_value_bool = value_bool;
                    break;
            }

            // The copy now matches storage, so later reads of value use it.
            is_value_changed = false;
        }

        public void Publish() {
            switch (type) {
                case Type.Int:
                    // After an edit, is_value_changed is true, so value_int reads PlayerPrefs here
                    // and only a real difference is written and saved.
                    if (_temp_value_int != value_int) {
                        value_int = _temp_value_int;
                    }
                    break;
                case Type.String:
                    if (_temp_value_string != value_string) {
                        value_string = _temp_value_string;
                    }
                    break;
                case Type.Bool:
                    if (_temp_value_bool != value_bool) {
                        value_bool = _temp_value_bool;
                    }
                    break;
            }

            // Copy and storage agree from here on, whether or not anything was written.
            is_value_changed = false;
        }

        #region Value

        protected int value_int {
            get {
                if (!is_value_changed) {
                    return _temp_value_int;
                }
                // A missing key reads as 0, the PlayerPrefs default, and likewise as an empty
                // string or false in the getters below.
                return PlayerPrefs.GetInt(id);
            }
            // Writing the stored value also overwrites the temp copy, discarding unpublished
            // edits, but leaves is_value_changed unchanged.
            set {
                PlayerPrefs.SetInt(id, value);
                _temp_value_int = value;

                // Saves to disk on every write, so each set is persisted immediately.
                PlayerPrefs.Save();
            }
        }

        protected string value_string {
            get {
                if (!is_value_changed) {
                    return _temp_value_string;
                }
                return PlayerPrefs.GetString(id);
            }
            set {
                PlayerPrefs.SetString(id, value);
                _temp_value_string = value;

                PlayerPrefs.Save();
            }
        }

        protected bool value_bool {
            get {
                if (!is_value_changed) {
                    return _temp_value_bool;
                }
                // Any stored int other than 1 reads as false.
                return PlayerPrefs.GetInt(id) == 1 ? true : false;
            }
            set {
                PlayerPrefs.SetInt(id, value ? 1 : 0);
                _temp_value_bool = value;

                PlayerPrefs.Save();
            }
        }

        #endregion
    }
}
