/*
 * Turns a target GameObject on, off or over by clicking, and registers itself through an injected
 * signal each time it is enabled. Hit tests use the object's Collider2D. An optional value
 * provider can veto the click through a threshold check.
 */
using Abandoned.Cola;
using Elbenia.Components;
using RegisterInteractable = Abandoned.AbandonedSignal.RegisterInteractable;
using UnityEngine;
using Zenject;

namespace Abandoned.Cola.Components {
  public class ButtonActivator : MonoBehaviour, IInteractable {
    [SerializeField]
    private GameObject _target;

    [SerializeField]
    private ActivationType _kind;

    [SerializeField]
    private int _priority;

    [SerializeField]
    private AbstractValue _provider;

    [SerializeField]
    private Threshold _threshold;

    [SerializeField]
    private bool _clickCanFallTrough;

    [Inject]
    private RegisterInteractable _registerInteractable;
    private Collider2D _collider;

    public bool ClickCanFallTrough() {
      return _clickCanFallTrough;
    }

    private void OnEnable() {
      // _collider is looked up only when the object has no 3D Collider, and Overlap depends on it
      // being set.
      if (GetComponent<Collider>() == null)
        _collider = GetComponent<Collider2D>();
      _registerInteractable.Fire(this);
    }

    public int Priority {
      get {
        return _priority;
      }
    }

    public bool Overlap(Vector2 point) {
      return _collider.OverlapPoint(point);
    }

    public void Interact() {
      if (!enabled)
        return;

      // With no provider the action always runs; with one, it is skipped whenever _threshold.Out
      // returns true for the provider's value.
      if (_provider != null && _threshold.Out(_provider.Value))
        return;

      switch (_kind) {
        case ActivationType.Activate:
          _target.SetActive(true);
          break;
        case ActivationType.Deactivate:
          _target.SetActive(false);
          break;
        case ActivationType.Toggle:
          // Toggle reads activeInHierarchy, so a target that is hidden by an inactive parent
          // counts as off and gets set active.
          _target.SetActive(!_target.activeInHierarchy);
          break;
      }
    }

    public enum ActivationType {
      Toggle,
      Activate,
      Deactivate
    }
  }
}
