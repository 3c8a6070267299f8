/*
 * Slot that takes up to a set number of one item type from the inventory. Clicking while holding
 * the matching item inserts one. Clicking with anything else tries to give one back to empty
 * hands, if the slot is removable. Count is clamped to 0..neededQuantity, Value exposes it as a
 * 0..1 fraction, and changes are saved through SaveValue. _fallTroughWith decides, together with
 * whether an item is held, whether Overlap registers a hit and whether clicks may pass through.
 */
using UnityEngine;
using Abandoned.Items;
using UnityEngine.Events;
using DG.Tweening;
using Hundred;
using Zenject;

namespace Abandoned.Cola {
  public class ItemInput : AbstractInteractable {
    [SerializeField]
    private ItemType item = Item.None;

    [SerializeField]
    private int neededQuantity = 1;

    [SerializeField]
    private int currentCount;

    [SerializeField]
    private bool removable;

    [SerializeField]
    private FallTrouhgKind _fallTroughWith;

    [Inject]
    private IInventory _inventory;

    [Inject]
    private InventorySignal.OnPickUp _onPickUp;

    [Inject]
    private InventorySignal.OnUse _onUse;

    [SerializeField]
    private AudioSource _insert;

    [SerializeField]
    private AudioSource _remove;

    public UnityEvent ItemOnUse;
    public UnityEvent ItemOnPickup;

    public ItemType Required {
      get {
        return item;
      }
    }

    public int Count {
      get {
        return currentCount;
      }
      set {
        // With neededQuantity 3, setting 5 stores 3 and setting -1 stores 0.
        currentCount = Mathf.Clamp(value, 0, neededQuantity);
        SaveValue.Fire(this);
      }
    }

    public bool IsFull {
      get {
        return currentCount == neededQuantity;
      }
    }

    public int Quantity {
      get {
        return neededQuantity;
      }
    }

    public override void Interact() {
      if (_inventory.Selected.Is(item)) {
        if (Count < Quantity) {
          _inventory.Remove(item, false);
          Count++;
          _onUse.Fire();
          ItemOnUse.Invoke();
          if (_insert != null)
            _insert.Play();
        }
      } else {
        // Every other selection, including empty hands, leads to a removal attempt; Remove itself
        // requires empty hands.
        Remove();
      }
    }

    public void Remove(float delay = 0) {
      if (delay > 0) {
        // A positive delay reschedules Remove with no delay through DOVirtual and does nothing
        // now.
        DOVirtual.DelayedCall(delay, () => { Remove(); });
        return;
      }
      if (removable && currentCount > 0) {
        // The count drops only when nothing is selected and the inventory accepts the item through
        // Put.
        if (_inventory.Selected.Is(Item.None) && _inventory.Put(item)) {
          Count--;
          _onPickUp.Fire(item, transform.position);
          ItemOnPickup.Invoke();
          if (_remove != null)
            _remove.Play();
        }
      }
    }

    public override bool ClickCanFallTrough() {
      // Only the Always kind consults the base class; every other kind stops clicks from falling
      // through.
      if (_fallTroughWith != FallTrouhgKind.Always)
        return false;
      return base.ClickCanFallTrough();
    }

    public override bool Overlap(Vector2 position) {
      bool holdingItem = !_inventory.Selected.Is(Item.None);
      bool overlap = base.Overlap(position);
      // Always reports real overlap; EmptyHands reports it only while an item is held, WithItem
      // only while hands are empty, and every other case returns false.
      if (_fallTroughWith == FallTrouhgKind.Always)
        return overlap;
      if (holdingItem && _fallTroughWith == FallTrouhgKind.EmptyHands)
        return overlap;
      if (!holdingItem && _fallTroughWith == FallTrouhgKind.WithItem)
        return overlap;
      return false;
    }

    void Awake() {
      // An item whose Uid is the string "null" is treated as unassigned and logged.
      if (item.Uid == "null") {
        Debug.LogError("ERROR: ItemInput have no item selected! Object: " + gameObject.name);
      }
    }

    public override double Value {
      get {
        // Count 2 of Quantity 4 gives 0.5; the Max with 1 prevents division by zero when Quantity
        // is 0.
        return Mathf.Clamp(Count / Mathf.Max((float)Quantity, 1f), 0f, 1f);
      }
      set {
        // Truncates the count: 0.6 × 3 = 1.8 gives 1. The Count setter has already saved, so this
        // write is saved twice.
        Count = Mathf.FloorToInt((float)value * Quantity);
        SaveValue.Fire(this);
      }
    }

    public enum FallTrouhgKind {
      Always,
      EmptyHands,
      WithItem,
    }
  }
}
