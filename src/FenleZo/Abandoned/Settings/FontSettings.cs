using UnityEngine;

namespace FenleZo.Abandoned.Settings
{
    /// <summary>
    /// Font setup asset, held by SettingsManager.
    /// </summary>
    [CreateAssetMenu(fileName = "FontSettings", menuName = "Settings/FontSettings")]
    public class FontSettings : ScriptableObject
    {
    }
}
