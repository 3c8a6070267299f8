using UnityEngine;

namespace Abandoned.Puzzles.Messages
{
    /// <summary>
    /// The messages view, made from its prefab under the camera by AbandonedEpisodeSettings.
    /// </summary>
    public class MessagesUi : MonoBehaviour
    {
    }
}
