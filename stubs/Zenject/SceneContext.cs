// Stand-in for Zenject: the scene context, installers, life-cycle interfaces and factories.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }
        internal void Install(DiContainer container)
        {
            Container = container;
            container.Inject(this);
            InstallBindings();
        }
        public virtual void InstallBindings() { }
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        protected DiContainer Container { get; private set; }
        internal void Install(DiContainer container)
        {
            Container = container;
            container.Inject(this);
            InstallBindings();
        }
        public virtual void InstallBindings() { }
    }

    public abstract class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived> { }

    /// <summary>Makes a new T through the container on each Create.</summary>
    public class Factory<T>
    {
        [Inject] private DiContainer _container = null;
        public virtual T Create() => (T)_container.Instantiate(typeof(T));
    }

    /// <summary>
    /// The scene's container. The host fills ScriptableObjectInstallers and Installers while it builds the scene;
    /// Awake (before every other object of the scene) installs them in that order, injects every MonoBehaviour
    /// of the scene, creates the NonLazy bindings; Start (before the other objects' Start) initializes the IInitializables. Update ticks the
    /// ITickables; OnDestroy (the scene going) disposes the IDisposables.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        private List<ITickable> _tickables = new List<ITickable>();
        private List<IDisposable> _disposables = new List<IDisposable>();

        private void Awake()
        {
            Container = new DiContainer();
            foreach (ScriptableObjectInstaller installer in ScriptableObjectInstallers.Where(i => i != null)) installer.Install(Container);
            foreach (MonoInstaller installer in Installers.Where(i => i != null)) installer.Install(Container);
            var behaviours = gameObject.scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>(true)).ToList();
            foreach (MonoBehaviour mb in behaviours) Container.Inject(mb);
            Container.ResolveNonLazy();
            _tickables = All<ITickable>();
            _disposables = All<IDisposable>();
        }

        private void Start()
        {
            foreach (IInitializable i in All<IInitializable>()) i.Initialize();
        }

        private List<T> All<T>() => Container.ResolveAll(typeof(T)).Cast<T>().Distinct().ToList();

        private void Update()
        {
            foreach (ITickable t in _tickables) t.Tick();
        }

        private void OnDestroy()
        {
            foreach (IDisposable d in _disposables) d.Dispose();
        }
    }
}
