/*
 * Singleton that exposes the inspector-assigned settings installer and font settings to the rest
 * of the game.
 */
using Abandoned;
using FenleZo.Abandoned.Controllers;
using FenleZo.Abandoned.Model;
using FenleZo.Abandoned.Settings;
using UnityEngine;

namespace FenleZo.Abandoned.Model.Managers
{
    public class SettingsManager : Singleton<SettingsManager>
    {
        public AbandonedSettingsInstaller settings;
        public FontSettings fontSettings;
    }
}
