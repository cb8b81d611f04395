/*
 * A slot in a selectable item list that holds a single copy of an item taken from an inventory
 * grid. TransferObjects copies the item from a ring stack and flies it from the ring's screen
 * position to the slot. It also records one temporary removal in the inventory's object grid and
 * may gray out the source stack. Update detects when the flight reaches its target, then plays the
 * landing bounce and sound and asks the list whether it is full. ReturnObject, triggered by
 * clicking the slot, undoes the removal and the graying and animates the copy away.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Inventory;

internal class SelectedItem : UIElementBase
{
    public UIPickupableObject PickupableObject { get; private set; }

    private UIPickupableObject sourceObject;

    /// <summary>
    /// False while a transferred item is still flying. Update sets it once the item reaches
    /// offsetItemIcon, and SetPickupableObject sets it at once so no landing effects play.
    /// </summary>
    private bool objectLanded;

    private SelectableItemList list;

    private int id;

    /// <summary>
    /// Target and resting offset of the item inside the slot; only its Y comes from the
    /// constructor.
    /// </summary>
    private Point offsetItemIcon;

    private Vector2 lastObjectLocation;

    private UIFeature_Pressable pressable;

    public SelectedItem(UIElementBase parent, Rectangle offset, int id, SelectableItemList list, bool selectable, int offsetItemIconY = 0)
        : base(parent, offset)
    {
        this.list = list;
        this.id = id;
        base.Selectable = selectable;
        offsetItemIcon = new Point(0, offsetItemIconY);
        pressable = AddFeature(new UIFeature_Pressable(this)) as UIFeature_Pressable;
        // Clicking the slot sends the item back; ReturnObject returns early when the slot has no
        // source stack.
        pressable.Clicked += delegate
        {
            ReturnObject(null, false);
        };
    }

    public void TransferObjects(UIPickupableObject ringStack, UIPickupableObject baseStack)
    {
        PickupableObject itemCopy = new PickupableObject(ringStack.PickupableObject);
        PickupableObject = new UIPickupableObject(this, itemCopy).Align(Aligns.Center) as UIPickupableObject;
        // Converts the ring stack's screen position into this slot's local offset, plus 16 on both
        // axes: a ring at (200,100) and a slot at (150,80) give a start of (66,36).
        PickupableObject.Offset.Location = ringStack.Position.Location - base.Position.Location + new Point(16);
        // The flight ends exactly at offsetItemIcon, which is the position Update compares against
        // to detect landing.
        PickupableObject.GoToOffset(offsetItemIcon, new Vector2(0f, -8f));
        PickupableObject.DrawQuantity = UIPickupableObject.NumberModes.None;
        PickupableObject.HideStars();
        sourceObject = baseStack;
        sourceObject.MinimizeStars();
        // When the list rejects duplicates, the source stack is grayed to show it cannot be chosen
        // again; ReturnObject and SetPickupableObject clear this.
        if (!list.AllowMultipleTheSame)
        {
            baseStack.OverrideGrayscale = true;
        }
        // The slot holds one unit, so one temporary removal is recorded and the grid count drops
        // by one without changing the real inventory.
        PickupableObject.PickupableObject.Count = 1;
        AdjustFakeCountOfStacks(PickupableObject.PickupableObject.UniqueID, PickupableObject.PickupableObject.StarRating, -1);
        SoundManager.PlaySound("Inventory-ItemFly");
        objectLanded = false;
    }

    /// <summary>
    /// A positive amount calls RemoveTempRemoval that many times and a negative amount calls
    /// AddTempRemoval for its absolute value; zero does nothing. Each -1 from TransferObjects is
    /// balanced by a +1 in ReturnObject or SetPickupableObject.
    /// </summary>
    private void AdjustFakeCountOfStacks(int uniqueId, int starRating, int amount)
    {
        if (amount > 0)
        {
            for (int i = 0; i < amount; i++)
            {
                list.inventory.ObjectGrid.RemoveTempRemoval(uniqueId, starRating);
            }
        }
        if (amount < 0)
        {
            for (int j = 0; j < -amount; j++)
            {
                list.inventory.ObjectGrid.AddTempRemoval(uniqueId, starRating);
            }
        }
    }

    /// <summary>
    /// Sets the slot directly; the removal and graying of an item placed by TransferObjects are
    /// undone first. No source stack is kept for the new item, so ReturnObject does nothing for it.
    /// </summary>
    public void SetPickupableObject(PickupableObject newItem, bool animate = true)
    {
        if (PickupableObject != null)
        {
            // Only an item placed by TransferObjects has a temporary removal and graying to undo.
            if (sourceObject != null)
            {
                AdjustFakeCountOfStacks(PickupableObject.PickupableObject.UniqueID, PickupableObject.PickupableObject.StarRating, 1);
                sourceObject.OverrideGrayscale = false;
                sourceObject = null;
            }
            PickupableObject.Destroy();
        }
        if (newItem == null)
        {
            PickupableObject = null;
            objectLanded = true;
            return;
        }
        PickupableObject itemCopy = new PickupableObject(newItem);
        this.PickupableObject = new UIPickupableObject(this, itemCopy, UIPickupableObject.Features.Pressable, ReturnObject);
        if (animate)
        {
            // Drop-in is staggered by slot id, so slot 3 gets 1.5.
            PickupableObject.AnimateDropIn(AnimationTypes.MoveY, id * 0.5f);
        }
        PickupableObject.HideStars();
        objectLanded = true;
    }

    public bool ReturnObject(UIPickupableObject sendNullForThisParameter = null, bool inRing = false)
    {
        // Returns without changes when the slot is empty or was filled by SetPickupableObject.
        // Both paths return true.
        if (sourceObject == null || PickupableObject == null)
        {
            return true;
        }
        AdjustFakeCountOfStacks(PickupableObject.PickupableObject.UniqueID, PickupableObject.PickupableObject.StarRating, 1);
        sourceObject.OverrideGrayscale = false;
        // The reference is dropped right after the out animation starts, so the slot counts as
        // empty at once.
        PickupableObject.AnimateOut(AnimationTypes.ZoomWidth, 5f, 1f, 0f, false, true, false);
        PickupableObject = null;
        sourceObject = null;
        SoundManager.Play("Inventory-ItemCancel", 1f, 0f, 0, SoundManager.Types.Default);
        return true;
    }

    protected override void Update()
    {
        if (PickupableObject != null)
        {
            if (!objectLanded && (PickupableObject?.Offset.Location).GetValueOrDefault() == offsetItemIcon)
            {
                // The horizontal bounce component is 0 when the list has exactly one item and 1
                // otherwise; the same vector is used for the list and for the item.
                list.Bounce(new Vector2((list.items.Count != 1) ? 1 : 0, 2f), 1.4f);
                PickupableObject.Bounce(new Vector2((list.items.Count != 1) ? 1 : 0, 2f), 1.4f);
                objectLanded = true;
                PickupableObject.MaximiseStars();
                list.TestIfFull();
                SoundManager.PlaySound("Inventory-ItemLand");
            }
            lastObjectLocation = PickupableObject.Offset.Location.ToVector2();
            if (objectLanded)
            {
                // After landing, Y is pinned to the resting offset and moved 1 pixel down while
                // the slot is pressed.
                PickupableObject.Offset.Y = offsetItemIcon.Y + ((pressable.State == UIFeature_Pressable.States.Pressed) ? 1 : 0);
            }
        }
    }
}
