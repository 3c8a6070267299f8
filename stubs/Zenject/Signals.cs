// Stand-in for Zenject: signals (Fire/Listen/Unlisten), deferred signals, and ModestTree.Assert.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>Keeps the listeners of a signal; Fire calls them in the order they listened.</summary>
    public abstract class SignalBase<TAction> where TAction : Delegate
    {
        private readonly List<TAction> _listeners = new List<TAction>();

        /// <summary>
        /// A listener added twice is kept twice and called twice per Fire in this stub, unlike
        /// Zenject, which asserts against adding the same listener again.
        /// </summary>
        public void Listen(TAction listener) => _listeners.Add(listener);

        /// <summary>
        /// Removing a listener that was never added does nothing here, unlike Zenject, which
        /// asserts.
        /// </summary>
        public void Unlisten(TAction listener) => _listeners.Remove(listener);

        protected void Send(Action<TAction> call)
        {
            foreach (TAction listener in _listeners.ToArray()) call(listener);
        }
    }

    public class Signal<TDerived> : SignalBase<Action>
    {
        public void Fire() => Send(a => a());
    }

    public class Signal<TDerived, TParam1> : SignalBase<Action<TParam1>>
    {
        public void Fire(TParam1 p1) => Send(a => a(p1));
    }

    public class Signal<TDerived, TParam1, TParam2> : SignalBase<Action<TParam1, TParam2>>
    {
        public void Fire(TParam1 p1, TParam2 p2) => Send(a => a(p1, p2));
    }

    public class Signal<TDerived, TParam1, TParam2, TParam3> : SignalBase<Action<TParam1, TParam2, TParam3>>
    {
        public void Fire(TParam1 p1, TParam2 p2, TParam3 p3) => Send(a => a(p1, p2, p3));
    }

    /// <summary>A signal whose listeners run at the start of the next frame, not inside Fire.</summary>
    public class DeferredSignal<TDerived, TParam1> : SignalBase<Action<TParam1>>
    {
        public void Fire(TParam1 p1) => Deferred.Pending.Add(() => Send(a => a(p1)));
    }

    internal static class Deferred
    {
        public static List<Action> Pending = new List<Action>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Host.PreUpdate(0, Flush);
            Host.OnReset(() => Pending.Clear());
        }

        private static void Flush()
        {
            List<Action> due = Pending;
            Pending = new List<Action>();
            foreach (Action a in due) a();
        }
    }
}

namespace ModestTree
{
    public static class Assert
    {
        public static void That(bool condition, string message)
        {
            if (!condition) throw new Zenject.ZenjectException("Assert hit! " + message);
        }
    }
}
