/*
 * Moves the object along its local x axis while the right or left key is held, at _speed units per
 * second, and tells the WalkerSkin found among its children which animation to show. The skin is
 * looked up again each time the component is enabled. When both keys are held, right wins.
 */
using UnityEngine;

namespace Faces {
    /// <summary>
    /// Sample class for Walker plugin.
    /// </summary>
    public class Walker : MonoBehaviour {
        private WalkerSkin _skin;

        [SerializeField]
        private KeyCode _leftKey = KeyCode.A;

        [SerializeField]
        private KeyCode _rightKey = KeyCode.D;

        [SerializeField]
        private float _speed = 3f;

        private void OnEnable() {
            _skin = transform.GetComponentInChildren<WalkerSkin>();
        }

        private void Update() {
            if (Input.GetKey(_rightKey)) {
                _skin.WalkRight();
                // Scaling by deltaTime keeps the speed independent of frame rate: at speed 3 and
                // 60 fps, each frame moves 0.05.
                transform.Translate(_speed * Time.deltaTime, 0f, 0f);
            } else if (Input.GetKey(_leftKey)) {
                _skin.WalkLeft();
                transform.Translate(- _speed * Time.deltaTime, 0f, 0f);
            } else {
                _skin.Idle();
            }
        }
    }
}
