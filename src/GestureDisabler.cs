/*
 * Turns gestures off while this object is enabled and back on when it is disabled, doing nothing
 * if no GestureManager instance exists.
 */
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;

public class GestureDisabler : MonoBehaviour
{
    void OnEnable()
    {
        if (Singleton<GestureManager>.Instance)
        {
            Singleton<GestureManager>.Instance.DisableGestures();
        }
    }

    private void OnDisable()
    {
        if (Singleton<GestureManager>.Instance)
        {
            Singleton<GestureManager>.Instance.EnableGestures();
        }
    }
}
