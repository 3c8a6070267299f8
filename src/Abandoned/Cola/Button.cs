/*
 * Interactable button whose Value is 1 when pressed. A Click button returns to 0 a few frames
 * later, a Push button stays at 1, and a Toggle button flips on each press. Every write to Value
 * is passed on through SaveValue.Fire.
 */
using UnityEngine;
using Abandoned.Controllers;
using Abandoned.Cola.Enums;
using Hundred;

namespace Abandoned.Cola {
  public class Button : AbstractInteractable {
    [SerializeField]
    private ButtonType kind;

    private bool _pressed;
    private int _tick;

    [SerializeField]
    private int _clickDelay = 2;

    [SerializeField]
    private AudioSource _click;

    public override void Interact() {
      switch (kind) {
        case ButtonType.Click:
          _tick = _clickDelay;
          Value = 1;
          Play();
          break;
        case ButtonType.Push:
          if (Value == 0) {
            Play();
            Value = 1;
          }
          break;
        case ButtonType.Toggle:
          Value = _pressed ? 0 : 1;
          Play();
          break;
      }
    }

    private void Play() {
      if (_click != null) _click.Play();
    }

    /// <summary>
    /// With _clickDelay 2, _tick goes 2, 1, 0 over two frames, and the third Update resets Value;
    /// after that _tick keeps counting down until the next click.
    /// </summary>
    private void Update() {
      if (_tick == 0 && kind == ButtonType.Click && Value == 1)
        Value = 0;
      else _tick--;
    }

    private double _value;
    public override double Value {
      get {
        return _value;
      }
      set {
        _value = value;
        // Only an exact 1 counts as pressed, and Toggle flips based on this flag.
        _pressed = value == 1;
        SaveValue.Fire(this);
      }
    }
  }
}
