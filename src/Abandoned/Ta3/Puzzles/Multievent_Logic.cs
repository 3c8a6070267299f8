/*
 * Every frame, shows or hides a set of GameObjects according to which of several AbstractValues is
 * set, using a table of per-object flags for each state. SyncObjectsStates keeps that table sized
 * to objects by states.
 */
using System;
using Abandoned.Cola;
using UnityEngine;

namespace Abandoned.Ta3.Puzzles
{
    public class Multievent_Logic : MonoBehaviour
    {
        [HideInInspector] 
        public Sbw14_1LogicObjectStates[] objectsStates;
        public Abandoned.Cola.AbstractValue[] states;
        public GameObject[] objects;

        private void Start()
        {
            UpdateObjectsStates();
        }

        private void Update()
        {
            UpdateObjectsStates();
        }

        private void UpdateObjectsStates()
        {
            int state = 0;
            for (int j = 0; j < states.Length; j++)
            {
                // The last positive value wins: with values [1, 0, 1] the state is 2, and with
                // none positive it stays 0.
                if (states[j].Value > 0)
                {
                    state = j;
                }
            }

            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].SetActive(objectsStates[i].states[state]);
            }
        }

        public void SyncObjectsStates()
        {
            if (states == null || objects == null)
            {
                return;
            }
            
            // Each rebuild clears every flag, and only the first row's length is compared against
            // states.
            if (objectsStates == null)
            {
                FlushObjectsStates();
            }
            if (objectsStates.Length != objects.Length)
            {
                FlushObjectsStates();
            }
            if (objectsStates.Length > 0 && objectsStates[0].states.Length != states.Length)
            {
                FlushObjectsStates();
            }
        }

        private void FlushObjectsStates()
        {
            // New bool arrays start all false, so every object is hidden in every state until its
            // flags are set.
            objectsStates = new Sbw14_1LogicObjectStates[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                objectsStates[i].states = new bool[states.Length];
            }
        }

        [Serializable]
        public struct Sbw14_1LogicObjectStates
        {
            [SerializeField]
            public bool[] states;
        }
    }
}
