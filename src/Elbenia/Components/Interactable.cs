/*
 * Abstract component base with a pressed flag that Set writes and Interacting reads; subclasses
 * can also write it directly.
 */
using UnityEngine;

namespace Elbenia.Components
{
    public abstract class Interactable : MonoBehaviour
    {

        protected bool pressed;


        public bool Interacting()
        {
            return pressed;
        }

        public void Set(bool value)
        {
            this.pressed = value;
        }

    }
}
