/*
 * Each frame, tints the sprite renderer, the mesh materials, or both, with the gradient colour at
 * the provider's current value.
 */
using Abandoned.Cola;
using UnityEngine;

namespace Abandoned.Cola.Components {
  public class ColorState : MonoBehaviour {
    [SerializeField]
    private AbstractValue _provider;

    [SerializeField]
    private Gradient _gradient;

    private SpriteRenderer _renderer;
    private MeshRenderer _skeleton;

    void OnEnable() {
      _renderer = GetComponent<SpriteRenderer>();
      _skeleton = GetComponent<MeshRenderer>();
    }

    void Update() {
      float progress = (float)_provider.Value;
      if (_renderer != null) {
        _renderer.color = _gradient.Evaluate(progress);
      }
      if (_skeleton != null) {
        // MeshRenderer.materials gives this renderer its own material instances, so the tint does
        // not change shared materials.
        foreach (Material material in _skeleton.materials)
          material.color = _gradient.Evaluate(progress);
      }
    }
  }
}
