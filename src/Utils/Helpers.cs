using DG.Tweening;
using UnityEngine;

namespace Utils
{
    public static  class Helpers
    {
        public static Tweener DoGradient(this SpriteRenderer target, Gradient gradient, float duration)
        {
            // This tween has no target, so keep the returned Tweener to kill it.
            return DOVirtual.Float(0, 1, duration, value => target.color = gradient.Evaluate(value));
        }

        // this does not creates only to root that already exists
        // for that, use GetOrAddComponentTo named function
        public static T InstantiateIfNotExists<T>(Transform root) where T : MonoBehaviour
        {
            // Searches the whole scene rather than only under root, so an existing T elsewhere is
            // returned as is. Inactive objects are skipped, so an inactive T gets a second one.
            var t = Object.FindObjectOfType<T>();

            if (t == null)
            {
                var newGo = new GameObject();
                newGo.transform.SetParent(root);

                return newGo.AddComponent<T>();
            }
            else return t;
        }

        // for search in root by name
        // if not found add a new one
        // add GO to scene if does not exist named as rootName
        // add component to it if does not exist inside
        public static T GetOrAddComponentTo<T>(string rootName) where T : MonoBehaviour
        {
            // Only active objects are found, so an inactive object with this name still causes a
            // new one to be made.
            GameObject rootGo = GameObject.Find(rootName);

            if (rootGo == null)
            {
                rootGo = new GameObject();
                rootGo.name = rootName;
            }

            var t = rootGo.GetComponent<T>();
            if (t == null)
            {
                t = rootGo.AddComponent<T>();
            }

            return t;
        }

        // for provided game object
        // call it when specific root into to which you are going to add component
        public static T GetOrAddComponentTo<T>(GameObject root) where T : MonoBehaviour
        {
            var t = root.GetComponent<T>();
            if (t == null)
            {
                t = root.AddComponent<T>();
            }

            return t;
        }

        // for provided transform
        public static T GetOrAddComponentTo<T>(Transform root) where T : MonoBehaviour
        {
            return GetOrAddComponentTo<T>(root.gameObject);
        }
    }
}
