/*
 * Applies the set sorting layer and order to the MeshRenderer. This happens on enable, in edit
 * mode too, so field changes take effect on the next enable.
 */
using UnityEngine;

namespace FenleZo.Abandoned.Controllers
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(MeshRenderer))]
    public class MeshRendererSorting : MonoBehaviour
    {
        public string sortingLayerName;
        public int sortingOrder;

        void Start()
        {
        }

        void OnEnable()
        {
            GetComponent<MeshRenderer>().sortingLayerName = sortingLayerName;
            GetComponent<MeshRenderer>().sortingOrder = sortingOrder;

        }
        
        void Update()
        {

        }
    }
}
