/*
 * Named entries in a set hold input blocked; a caller lifts its own by name, after a delay through
 * a coroutine, or all at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenleZo.Abandoned.Model.Managers
{
    /// <summary>
    /// Input is blocked while any named block stands; adding a name twice still needs one remove.
    /// </summary>
    public class BlockInputManager : Singleton<BlockInputManager>
    {
        private readonly HashSet<string> _blocks = new HashSet<string>();

        public bool IsBlocked => _blocks.Count > 0;

        public void AddBlock(string name)
        {
            _blocks.Add(name);
        }

        public void RemoveBlock(string name)
        {
            // Removing a name that is not held does nothing.
            _blocks.Remove(name);
        }

        public void RemoveBlockWithDelay(string name, float delay)
        {
            // The delayed removal runs as a coroutine on this object and drops the name even if it
            // was added again in the meantime.
            StartCoroutine(RemoveBlockLater(name, delay));
        }

        private IEnumerator RemoveBlockLater(string name, float delay)
        {
            yield return new WaitForSeconds(delay);
            RemoveBlock(name);
        }

        public void RemoveAllBlocks()
        {
            _blocks.Clear();
        }
    }
}
