/*
 * Before each interaction of the Transition on the same object, clears its skipInteract flag so
 * the interaction goes ahead.
 */
using Abandoned;
using UnityEngine;

namespace FenleZo.Abandoned.Controllers
{
    public class DlcContentChecker : MonoBehaviour
    {
        private Transition transition;
        private void Start()
        {
            transition = GetComponent<Transition>();

            transition.BeforeInteract.AddListener(CheckContent);
        }

        private void CheckContent()
        {
            transition.skipInteract = false;
        }
    }
}
