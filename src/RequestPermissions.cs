/*
 * On Awake, waits half a second and then checks the Android read-external-storage permission. If
 * it is already granted, or granted on request, it loads the Loader scene. If the request is
 * refused, the coroutine starts itself again and repeats the wait, check and request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RequestPermissions: MonoBehaviour
{

    private void Awake()
    {
        StartCoroutine(RequestReadAccess());
    }

    private IEnumerator RequestReadAccess()
    {

        // Also spaces out repeated requests after a refusal.
        yield return new WaitForSeconds(0.5f);

        if (AndroidRuntimePermissions.CheckPermission("android.permission.READ_EXTERNAL_STORAGE") == AndroidRuntimePermissions.Permission.Granted)
        {
            SceneManager.LoadScene("Loader");
        }
        else
        {
            AndroidRuntimePermissions.Permission permission = AndroidRuntimePermissions.RequestPermission("android.permission.READ_EXTERNAL_STORAGE");

            if (permission == AndroidRuntimePermissions.Permission.Granted)
            {
                SceneManager.LoadScene("Loader");
            }
            else
            {
                StartCoroutine(RequestReadAccess());
            }
        }

    }
}
