/*
 * Draggable item: Interact records where the drag began, calls the select callback and hands the
 * object to the input controller, while OnDragging moves it to the given position. Update sees the
 * left mouse button come up, releases the object from the controller and passes the cursor
 * position to the drop callback. Reset moves the object back to its starting point.
 */
using UnityEngine;
using Abandoned.Controllers;
using Hundred;
using Abandoned.Items;
using System;
using Zenject;

namespace Abandoned.Cola {
  public class DragAndDrop : AbstractInteractable, IOnDragging {

    [Inject]
    private InputController _controller;

    [Inject]
    private InputHelper _inputHelper;

    private bool _pressed;
    private int _tick;

    private double _value;

    private Action<Vector2> _onDrop;
    private Vector2 _begin;
    private Action _onSelect;

    public override void Interact() {
      _pressed = true;
      _begin = transform.position;
      // Listen must have set _onSelect before the first Interact, because it is invoked without a
      // null check.
      _onSelect.Invoke();
      _controller.Drag(this);
    }

    public void Listen(Action<Vector2> onDrop, Action onSelect) {
      _onDrop = onDrop;
      _onSelect = onSelect;
    }

    public void OnDragging(Vector2 position) {
      transform.position = position;
    }

    public void Reset() {
      transform.position = _begin;
    }

    public bool OnMouse {
      get {
        return false;
      }
    }

    private void Update() {
      // Release is detected by polling the button state, so it fires on the first frame after
      // mouse button 0 is no longer held.
      if (_pressed && !Input.GetMouseButton(0)) {
        _pressed = false;
        _controller.Release(this);
        if (_onDrop != null)
          _onDrop(_inputHelper.CursorPosition());
      }
    }

    public override double Value {
      get {
        return _value;
      }
      set {
        _value = value;
        // Setting Value near 1 marks the object as pressed, so the next Update with the button up
        // runs the release-and-drop path.
        _pressed = Math.Abs(value - 1d) < 0.01f;
        SaveValue.Fire(this);
      }
    }

    public void Unlisten() {
      // Only the drop callback is cleared; the select callback set by Listen stays in place.
      _onDrop = null;
    }
  }
}
