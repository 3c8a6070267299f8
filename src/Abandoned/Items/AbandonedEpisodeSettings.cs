/*
 * Project installer asset that hands shared game data to the Zenject container during
 * InstallBindings. The item and note databases are bound as the exact instances assigned in the
 * asset. MessagesUi is bound as a single instance built from a prefab and parented under the main
 * camera.
 */
using Abandoned.Puzzles.Messages;
using UnityEngine;
using Zenject;

namespace Abandoned.Items
{
    [CreateAssetMenu(fileName = "AbandonedEpisodeSettings", menuName = "Installers/AbandonedEpisodeSettings")]
    public class AbandonedEpisodeSettings : ScriptableObjectInstaller<AbandonedEpisodeSettings>
    {
        [SerializeField]
        public ItemDataBase ItemDataBase;
        
        [SerializeField]
        public NoteDataBase Notes;
        
        [SerializeField] 
        public MessagesUi MessagesPrefab;

        public override void InstallBindings()
        {
           D.Log("BlackSwanInstallBindings");
            Container.BindInstance(ItemDataBase);
            Container.BindInstance(Notes);
            Container.Bind<MessagesUi>()
                .FromPrefab(MessagesPrefab)
                .UnderTransform(Camera.main.transform)
                .AsSingle();
        }
    }
}
