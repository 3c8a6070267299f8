namespace Abandoned.Puzzles.Messages
{
    /// <summary>
    /// The scene's messages service, bound by SceneInstaller.
    /// </summary>
    public class MessagesController
    {
    }
}
