/*
 * Checks every frame whether either locker door should open. The left door needs both _map and
 * _lamps equal to 1, and the right door needs _key and _password. A door swaps its closed object
 * for its opened one, and this code never closes it again.
 */
using Abandoned.Cola;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3
{
    public class LockerDoors : MonoBehaviour
    {
        [Header("Left")]
        [SerializeField]
        private GameObject _leftDoorClosed;
        
        [SerializeField]
        private GameObject _leftDoorOpened;

        [SerializeField] 
        private AbstractValue _map;

        [SerializeField] 
        private AbstractValue _lamps;
        
        [Header("Right")]
        [SerializeField]
        private GameObject _rightDoorClosed;
        
        [SerializeField]
        private GameObject _rightDoorOpened;

        [SerializeField] 
        private AbstractValue _key;

        [SerializeField] 
        private AbstractValue _password;
        
        public void Update() {
            
            // The activeSelf check makes the swap happen only on the first frame both values are
            // 1.
            if (_map.Value == 1 && _lamps.Value == 1 && !_leftDoorOpened.activeSelf) {
                _leftDoorClosed.SetActive(false);
                _leftDoorOpened.SetActive(true);
            }

            if (_key.Value == 1 && _password.Value == 1 && !_rightDoorOpened.activeSelf) {
                _rightDoorClosed.SetActive(false);
                _rightDoorOpened.SetActive(true);
            }
        }
    }
}
