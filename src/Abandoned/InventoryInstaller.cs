using System;
using Abandoned.Items;
using UnityEngine;
using Zenject;

namespace Abandoned
{
    /// <summary>
    /// Binds the inventory: its signals, cells, views and controllers, one item view per cell made
    /// from the settings' prefab, and the notes and secrets when the scene holds their views.
    /// </summary>
    public class InventoryInstaller : MonoInstaller
    {
        [Serializable]
        public class Settings
        {
            public AudioClip PickUp;
            public AudioClip Use;
            public AudioClip Combine;
            public AudioClip Open;
            public AudioClip Close;

            [Header("Cells")]
            public int Size = 6;
            public int Keys = 4;
            public ItemAndCellView Prefab;
        }

        /// <summary>
        /// Injected from a higher context (AbandonedSettingsInstaller), bound before this installer runs.
        /// </summary>
        [Inject] private Settings _settings;

        [SerializeField] private NoteView _noteView;
        [SerializeField] private SecretView _secretView;

        public override void InstallBindings()
        {
            Container.BindSignal<InventorySignal.OnToggleClick>();
            Container.BindSignal<InventorySignal.OnPickUp>();
            Container.BindSignal<InventorySignal.OnUse>();
            Container.BindSignal<InventorySignal.OnPoachClick>();

            Container.Bind<InventoryDataBase>().AsSingle();
            Container.Bind<IInventory>().To<AbandonedInventory>().AsSingle();
            // Requires the scene's InventoryView to be active when the scene starts.
            Container.BindInstance(InventoryView.Instance);
            Container.BindAllInterfacesAndSelf<InventoryController>().To<InventoryController>().AsSingle().NonLazy();

            // Each ItemController the factory creates gets its own view, made from the prefab.
            Container.Bind<ItemAndCellView>().FromComponentInNewPrefab(_settings.Prefab).AsTransient();
            Container.BindFactory<ItemController, ItemController.Factory>();

            if (_noteView != null)
            {
                Container.BindInstance(_noteView);
                Container.Bind<NoteController>().AsSingle();
            }

            if (_secretView != null)
            {
                Container.BindInstance(_secretView);
                Container.BindAllInterfacesAndSelf<SecretContoller>().To<SecretContoller>().AsSingle();
            }
        }
    }
}
