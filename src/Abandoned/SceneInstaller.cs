/*
 * Zenject installer that wires the scene: signals, camera, view, the input, interaction and
 * transition controllers, then UI services, the teleportation animation and the value system. Each
 * manager is bound under its lifecycle interfaces and its own type with AsSingle, so Zenject
 * builds one shared instance per manager and calls its Initialize, Tick and Dispose.
 */
using System;
using Abandoned.Cola;
using Abandoned.Controllers;
using Abandoned.Puzzles.Messages;
using Abandoned.Ui;
using Hundred;
using UnityEngine;
using Zenject;

namespace Abandoned
{
    public class SceneInstaller : MonoInstaller
    {
        #region Settings
        
        /// <summary>
        /// Injected from an outer context; BuildUi reads the teleportation animation prefab from
        /// it.
        /// </summary>
        [Inject] private TransitionManager.Settings TransitionSettings;
        
        #endregion
        
        public override void InstallBindings()
        {
            InstallSignals();

            // Camera.main is read on first request and cached, so injected code keeps that camera
            // even if the main camera changes later.
            Container.Bind<Camera>().FromMethod(GetCamera).AsCached();
            Container.Bind<TransitionsView>().FromComponent(gameObject).AsSingle();

            Container.Bind<InputHelper>().To<InputHelper>().AsSingle().NonLazy();

            // AsSingle on the same concrete type shares one instance across these contracts, so
            // the InteractManager that InputController uses is the one Zenject initializes and
            // that listens for registrations.
            Container.Bind<IDisposable>().To<InteractManager>().AsSingle();
            Container.Bind<IInitializable>().To<InteractManager>().AsSingle();
            Container.Bind<InteractManager>().To<InteractManager>().AsSingle();

            Container.Bind<IInitializable>().To<TransitionManager>().AsSingle();
            Container.Bind<IDisposable>().To<TransitionManager>().AsSingle();
            // NonLazy creates the instance during install even if nothing requests it.
            Container.Bind<TransitionManager>().To<TransitionManager>().AsSingle().NonLazy();

            Container.Bind<IDisposable>().To<InputController>().AsSingle();
            Container.Bind<ITickable>().To<InputController>().AsSingle();
            Container.Bind<IInitializable>().To<InputController>().AsSingle();
            Container.Bind<InputController>().To<InputController>().AsSingle();
            
            BuildUi();
            
            InstallCola();
        }

        public void InstallSignals()
        {
            Container.BindSignal<AbandonedSignal.OnLocationSwapBegin>();
            Container.BindSignal<AbandonedSignal.OnLocationSwap>();
            Container.BindSignal<AbandonedSignal.Translate>();
            Container.BindSignal<AbandonedSignal.RegisterInteractable>();
            Container.BindSignal<AbandonedSignal.RegisterValue>();
            Container.BindSignal<AbandonedSignal.LoadValue>();
            Container.BindSignal<AbandonedSignal.SaveValue>();
        }

        private void BuildUi()
        {
            // Needs a GameObject at the path UI/Screen; the animation prefab is instantiated under
            // that object's parent.
            Transform ui = GameObject.Find("UI/Screen").transform;

            Container.BindAllInterfacesAndSelf<MessagesDataBase>().To<MessagesDataBase>().AsSingle();
            Container.BindAllInterfacesAndSelf<MessagesController>().To<MessagesController>().AsSingle();
            Container.BindAllInterfacesAndSelf<global::Ui.LocalizationManager>().To<global::Ui.LocalizationManager>().AsSingle();
            Container.Bind<TeleportationAnimation>().FromPrefab(TransitionSettings.teleportationAnimation).WithGameObjectName("Teleportation Animation").UnderTransform(ui.parent).AsSingle();
        }

        private void InstallCola()
        {
            D.Log("Install Cola");
            Container.Bind<ColaDataBase>().To<ColaDataBase>().AsSingle();

            Container.Bind<IInitializable>().To<ValueManager>().AsSingle();
            Container.Bind<IDisposable>().To<ValueManager>().AsSingle();
            Container.Bind<ValueManager>().To<ValueManager>().AsSingle().NonLazy();
        }

        private static Camera GetCamera(InjectContext context)
        {
            return Camera.main;
        }
    }
}
