/*
 * Quits the running application when Invoke is called.
 */
using UnityEngine;

public class CloseGame : MonoBehaviour
{
    public void Invoke() {
        Application.Quit();
    }
}
