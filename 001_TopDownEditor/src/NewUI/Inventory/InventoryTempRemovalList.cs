/*
 * Collects item boxes and lists the objects they hold, once per unit of quantity, so callers can
 * subtract set-aside items from counts.
 */
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Inventory {
    class InventoryTempRemovalList {
        List<ItemBox> itemBoxes;

        public InventoryTempRemovalList() {
            itemBoxes = new List<ItemBox>(16);
        }

        public void RegisterItemBox(ItemBox itemBox) {
            itemBoxes.Add(itemBox);
        }

        /// <summary>
        /// Lazily yields each held box's object Quantity times; for example, a box holding 3 yields
        /// the same object three times, and empty boxes yield nothing.
        /// </summary>
        internal IEnumerable<PickupableObject> PickupableObjects() {
            foreach (var box in itemBoxes) {
                if (box.HasItem) {
                    for (int i = 0; i < box.Quantity; i++) {
                        yield return box.UIPickupableObject.PickupableObject;
                    }
                }
            }
        }
    }
}
