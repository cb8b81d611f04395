/*
 * Keeps a button slot's live SlotMappingBase, which XML serialization ignores, together with plain
 * indices that can be saved. UpdateIndexBeforeSave turns the mapping into either a player
 * inventory container index or an item id. RestoreFromSave rebuilds a mapping from those values
 * after loading. After an update, at most one of the two indices is non-negative.
 */
using MonoProtoFramework;
using TopDownEditor;

namespace TopDownEditor {
    public class SlotMappingRef {

        [System.Xml.Serialization.XmlIgnore]
        public SlotMappingBase slotMapping = null;

        public int LinkedItem = -1;
        public int LinkedContainer = -1;

        public SlotMappingRef() { }

        public SlotMappingRef(SlotMappingBase inSlot) {
            slotMapping = inSlot;
        }

        /// <summary>
        /// A slot linked to a bottle is stored by its container's index in the player inventory;
        /// any other slot is stored by LinkedItemID. A null mapping stores -1 in both.
        /// </summary>
        public void UpdateIndexBeforeSave(ButtonSlots slots) {
            if (slotMapping == null) {
                LinkedContainer = -1;
                LinkedItem = -1;
                return;
            }
            var slot = slotMapping.GetLinkedItem();

            if (slot.bottle != null) {
                LinkedContainer = GameStatePlayGame.player.Inventory.GetContainerIndex(slot.bottle.GetContainer());
                LinkedItem = -1;
            } else {
                LinkedContainer = -1;
                LinkedItem = slotMapping.LinkedItemID;
            }
        }

        /// <summary>
        /// An item id takes precedence over a container index. A container index is used only if it
        /// is within the current Containers count. Otherwise slotMapping keeps its current value.
        /// </summary>
        internal void RestoreFromSave(ButtonSlots buttonSlots) {
            if (LinkedItem >= 0) {
                slotMapping = ButtonSlots.CreateSlotMapping(LinkedItem);
            } else if (LinkedContainer >= 0 && GameStatePlayGame.player.Inventory.Containers.Count > LinkedContainer) {
                slotMapping = new SlotMappingBottle(GameStatePlayGame.player.Inventory.Containers[LinkedContainer]);
            }
        }

        internal bool HasContainer(ItemContainer itemContainer) {
            // Compares the bottle's container with the given one by reference.
            return slotMapping != null && slotMapping.GetLinkedItem().bottle != null && slotMapping.GetLinkedItem().bottle.GetContainer() == itemContainer;
        }
    }
}
