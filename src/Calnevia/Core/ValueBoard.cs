/*
 * Holds an Inspector-serialized array of AbstractValue entries on a component.
 */
using UnityEngine;

namespace Calnevia.Core
{
    public class ValueBoard : MonoBehaviour
    {

        [SerializeField]
        private AbstractValue[] values;

    }
}
