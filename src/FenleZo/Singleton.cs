/*
 * Gives each type T a static Instance, found lazily by searching the scene for an active object of
 * type T. The result is cached, and the scene is searched again whenever the cache compares equal
 * to null.
 */
using UnityEngine;

namespace FenleZo {
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
        protected static T instance;

        public static T Instance {
            get {
                InitSingleton();

                return instance;
            }
        }

        public static void InitSingleton() {
            if (instance == null) {
                instance = ((T) FindObjectOfType(typeof(T)));
            }
        }
    }
}
