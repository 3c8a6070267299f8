/*
 * Serialized installer asset that binds its inventory settings and its transition settings into
 * the Zenject container as single shared instances. Any class that asks for
 * InventoryInstaller.Settings or TransitionManager.Settings then receives the values stored in
 * this asset.
 */
using Abandoned.Controllers;
using UnityEngine;
using Zenject;

namespace Abandoned
{
	[CreateAssetMenu (fileName = "AbandonedSettings", menuName = "Installers/AbandonedSettings")]
	public class AbandonedSettingsInstaller : ScriptableObjectInstaller<AbandonedSettingsInstaller>
	{
		public override void InstallBindings()
		{
			Container.BindInstance(InventorySettings);
			Container.BindInstance(TransitionsSettings);
		}
		
		/// <summary>
		/// Serialized editor switch; InstallBindings does not bind it, so code can only read it
		/// from the asset itself.
		/// </summary>
		[Header("Editor setup")]
		public bool editorUseDlc = false;

		[Header("Game setup")]
		[SerializeField] public InventoryInstaller.Settings InventorySettings;
		[SerializeField] private TransitionManager.Settings TransitionsSettings;
	}
}
