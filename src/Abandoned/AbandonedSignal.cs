/*
 * Nested Zenject signal types that carry game events between objects. The two location-swap
 * signals carry no data. Translate carries a transition, a string and a transition type. The save,
 * load and register signals each pass one value, transition or interactable, and RegisterValue is
 * a deferred signal.
 */
using Abandoned.Cola;
using Zenject;

namespace Abandoned
{
    public class AbandonedSignal
    {
        public class OnLocationSwapBegin : Signal<OnLocationSwapBegin>
        {
        }

        public class OnLocationSwap : Signal<OnLocationSwap>
        {
        }

        public class Translate : Signal<Translate, Transition, string , TransitionType>
        {
        }

        public class RegisterTransition : Signal<RegisterTransition, Transition>
        {
        }
        public class SaveValue : Signal<SaveValue, IValue>
        {
        }
        public class LoadValue : Signal<LoadValue, IValue>
        {
        }
        
        public class RegisterInteractable : Signal<RegisterInteractable, IInteractable>
        {
        }

        public class RegisterValue : DeferredSignal<RegisterValue, IValue>
        {
        }
    }
}
