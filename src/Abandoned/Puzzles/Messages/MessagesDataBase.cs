using System.Collections.Generic;

namespace Abandoned.Puzzles.Messages
{
    /// <summary>
    /// The chapter's messages, saved and restored with the progress.
    /// </summary>
    public class MessagesDataBase
    {
        public List<string> Messages = new List<string>();
    }
}
