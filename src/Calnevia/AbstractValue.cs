/*
 * Declares an empty serializable value base, a component holding one private serialized name, and
 * TestValue, whose Get always returns 0 and whose Set ignores its argument.
 */
using System;
using UnityEngine;


namespace Calnevia
{
    [Serializable]
    public class AbstractValue
    {
    }

    public class ValuePersistent : MonoBehaviour
    {

        [SerializeField]
        private string name = null;
    }


    public class TestValue : AbstractValue, IValue
    {
        public string a;

        public float Get()
        {
            return 0f;
        }

        public void Set(float value)
        {
        }
    }
}
