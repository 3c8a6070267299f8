/*
 * Stores float values by string name in a dictionary owned by this component; Has lets callers
 * check a name before reading it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calnevia.Core
{
    public class Memory : MonoBehaviour
    {

        private Dictionary<string, float> database = new Dictionary<string, float>();

        /// <summary>
        /// An unknown name throws KeyNotFoundException, so guard with Has.
        /// </summary>
        public float Get(string name)
        {
            return database[name];
        }

        /// <summary>
        /// Indexer assignment adds a new name or overwrites an existing one.
        /// </summary>
        public void Set(string name, float value)
        {
            database[name] = value;
        }

        public bool Has(string name)
        {
            return database.ContainsKey(name);
        }

        public void Load()
        {
        }

        public void Save()
        {
        }

    }
}
