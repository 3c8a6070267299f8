/*
 * Loads a scene by name, so UI events can trigger scene changes.
 */
using UnityEngine.SceneManagement;

namespace FenleZo.Abandoned.Controllers
{
    public class LoaderController : UnityEngine.MonoBehaviour
    {
        public void LoadScene(string scene)
        {
            SceneManager.LoadScene(scene);
        }
    }
}
