/*
 * Once the provider's value passes the threshold, sets its own Value to 1, saves it, starts a
 * single eased move of the target along _axis, and then disables itself.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Elbenia.Components;

namespace Abandoned.Cola.Components {
  public class EarthQuakeState : AbstractValue {
    [SerializeField]
    private AbstractValue _provider;

    [SerializeField]
    private Threshold _threshold;

    [SerializeField]
    private Transform _target;

    [SerializeField]
    private float _duration;

    [SerializeField]
    private Vector3 _axis = new Vector3(0, 1, 0);

    [SerializeField]
    private AnimationCurve _amplitude;

    private double _value;

    private void Update() {
      if (_threshold.In(_provider.Value)) {
        Value = 1;
        _target.DOLocalMove(_target.localPosition + _axis, _duration).SetEase(_amplitude);
      }
      // Because Value becomes 1 in the same frame, the component disables itself right after
      // starting the move, so only one tween runs; a restored Value of 1 also disables it without
      // moving the target.
      if (Math.Abs(_value - 1d) < 0.01) {
        enabled = false;
      }
    }

    public override double Value {
      get {
        return _value;
      }
      set {
        _value = value;
        SaveValue.Fire(this);
      }
    }
  }
}
