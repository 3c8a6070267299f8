using UnityEngine;

namespace Abandoned.Items
{
    /// <summary>
    /// Shows the found secrets: activating one shows its object (the scene keeps them hidden).
    /// </summary>
    public class SecretView : MonoBehaviour
    {
        [SerializeField] private GameObject[] _secrets = new GameObject[4];

        public void Activate(int index)
        {
            _secrets[index].SetActive(true);
        }
    }
}
