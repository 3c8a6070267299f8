namespace Ui
{
    /// <summary>
    /// The scene's localization service, bound by SceneInstaller.
    /// </summary>
    public class LocalizationManager
    {
    }
}
