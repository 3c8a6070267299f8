/*
 * Keeps a list of interactables, filled through the RegisterInteractable signal, and turns a click
 * position into Interact calls. Check hit-tests every registered object; the overlapping ones run
 * in descending Priority order until one does not let the click fall through. Clear empties the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Abandoned.Controllers
{
    public class InteractManager : IInitializable, IDisposable
    {
        private readonly AbandonedSignal.RegisterInteractable _registerInteractable;
        private readonly List<IInteractable> _interactables = new List<IInteractable>();

        public InteractManager(AbandonedSignal.RegisterInteractable registerInteractable)
        {
            _registerInteractable = registerInteractable;
        }

        public void Initialize()
        {
            _registerInteractable.Listen(Register);
        }

        public void Dispose()
        {
            _registerInteractable.Unlisten(Register);
        }

        private void Register(IInteractable interactable)
        {
            // Duplicate registrations are ignored, so a repeated signal cannot make one object
            // fire twice per click.
            if (!_interactables.Contains(interactable))
            {
                _interactables.Add(interactable);
            }
        }

        public bool Check(Vector2 position)
        {
            List<IInteractable> overlapping = _interactables.Where(i => i.Overlap(position)).ToList();
            
            if (overlapping.Count == 0)
            {
                return false;
            }
            
            // A single hit skips sorting and fires whatever its ClickCanFallTrough says.
            if (overlapping.Count == 1)
            {
                overlapping[0].Interact();
                return true;
            }
            
            // Compares b to a for descending order: priorities 1, 5, 3 run as 5, 3, 1. List.Sort
            // is not stable, so equal priorities have no fixed order.
            overlapping.Sort((a, b) => b.Priority.CompareTo(a.Priority));

            foreach (IInteractable interactable in overlapping)
            {
                interactable.Interact();
                
                // The first object that does not pass the click on ends the loop; it has already
                // interacted, so at least one object runs per hit.
                if (!interactable.ClickCanFallTrough())
                {
                    break;
                }
            }

            return true;
        }
        
        public void Clear()
        {
            _interactables.Clear();
        }
    }
}
