/*
 * Popup for choosing one effigy during combat. For each of six effigy items it builds a slot
 * showing the player's count. Slots are disabled when the player has none or the effigy was
 * already used this combat, and the first usable slot gets focus. Pressing a slot closes the
 * popup, removes one of that item from the inventory, records it as used and sets the combat's
 * matching effigy object. Each update shows the focused item's name with its description, an
 * already-used note or a not-owned note.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;

namespace TopDownEditor.Combat
{
    class EffigySelector : UIElementBase
    {
        /// <summary>
        /// This order sets the slot order and must match EffigyDescriptions, which Update indexes
        /// by position in this list.
        /// </summary>
        private static readonly List<ItemLookup> Effigies = new List<ItemLookup>
        {
            ItemLookup.Druida_Effigy, ItemLookup.Freyl_Effigy, ItemLookup.Naida_Effigy, ItemLookup.Aurore_Effigy, ItemLookup.Morvenna_Effigy, ItemLookup.Hyalis_Effigy,
        };

        /// <summary>
        /// Text keys, parallel by index to Effigies.
        /// </summary>
        private static readonly string[] EffigyDescriptions = new string[]
        {
            "UI_Combat_Druida", "UI_Combat_Freyl", "UI_Combat_Naida", "UI_Combat_Aurore", "UI_Combat_Morwenna", "UI_Combat_Hyalis",
        };

        private List<UIPickupableObject> effigies;
        private UILabel title;
        private UILabel description;

        private Combat combat;

        public EffigySelector(UIElementBase parent, Combat combat)
            : base(parent, new Rectangle(0, 0, 16, 32), false)
        {
            this.combat = combat;

            Align(Aligns.Center);

            effigies = new List<UIPickupableObject>();

            // Ensures only the first usable slot gets focus; when no slot is usable, nothing is
            // selected.
            bool firstValid = false;

            foreach (ItemLookup eff in Effigies)
            {
                int itemCount = GameStatePlayGame.player.Inventory.GetItemIDCount(eff);

                // effigies.Count is the index of the slot being built. Index 5, the sixth slot,
                // uses the right-end sprite and all others the left one; slots are placed 51
                // pixels apart.
                UISprite holder = new UISprite(this, "Combat/UI/Effigy", (effigies.Count == 5 ? "slot_right" : "slot_left"));
                holder.Offset.X = effigies.Count * 51;
                holder.Offset.Y = -48;

                // The handler captures eff from this iteration, so each slot selects its own
                // effigy.
                UIPickupableObject itemHolder = new UIPickupableObject(holder, new PickupableObject(LootManager.FullItemLookup[(int)eff]) { Count = itemCount }, UIPickupableObject.Features.Pressable, (a, b) =>
                    {
                        Select(eff);
                        return true;
                    });
                itemHolder.Selectable = true;
                itemHolder.DrawStars = false;

                UIPickupableObject skillItem = itemHolder.Align(Aligns.Center) as UIPickupableObject;
                skillItem.ShowCursorForMouse = true;
                // The conditional operator binds loosest, so the whole || expression is the
                // condition: a zero count or a used effigy disables the slot.
                skillItem.Disabled = itemCount == 0 || combat.UsedEffigies.Contains(eff) ? DisabledValues.Goto : DisabledValues.False;

                if (skillItem.Disabled == DisabledValues.False)
                {
                    // Only usable slots get an indicator sprite, whose frame name carries the slot
                    // index.
                    UISprite dot = new UISprite(holder, "Combat/UI/Effigy", string.Format("slot_dot_{0}", effigies.Count), new Point(27, 13));
                }

                if (!firstValid && skillItem.Disabled == DisabledValues.False)
                {
                    firstValid = true;
                    Root.Select(skillItem);
                }

                effigies.Add(skillItem);
            }

            title = new UILabel(this, "", new Point(0, 48), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Write, TextStyleEnum.Menu, true).Align(Aligns.CenterHorizontal) as UILabel;
            description = new UILabel(this, "", new Point(0, 64), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Write, TextStyleEnum.Menu, false).Align(Aligns.CenterHorizontal) as UILabel;

            // The cancel hint closes the popup without choosing.
            new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Cancel", UIManagerBase.Actions.MenuCancel)
                .Activated += Manager.RequestCloseRoot;

            // Width follows the slot count: six slots give 306.
            Offset.Width = effigies.Count * 51;
        }

        /// <summary>
        /// Each effigy in Effigies has a case here, so every press replaces combat.Effigy with a
        /// new instance.
        /// </summary>
        private void Select(ItemLookup item)
        {
            Manager.RequestCloseRoot();
            // Consumes one item per use; the slot was enabled only while the count was above zero.
            GameStatePlayGame.player.Inventory.RemoveOneItemOfID((int)item);

            combat.UsedEffigies.Add(item);

            switch (item)
            {
                case ItemLookup.Druida_Effigy:
                    combat.Effigy = new DruidaEffigy();
                    break;

                case ItemLookup.Aurore_Effigy:
                    combat.Effigy = new AuroreEffigy();
                    break;

                case ItemLookup.Freyl_Effigy:
                    combat.Effigy = new FreylEffigy();
                    break;

                case ItemLookup.Hyalis_Effigy:
                    combat.Effigy = new HyalisEffigy();
                    break;

                case ItemLookup.Naida_Effigy:
                    combat.Effigy = new NaidaEffigy();
                    break;

                case ItemLookup.Morvenna_Effigy:
                    combat.Effigy = new MorwennaEffigy();
                    break;
            }
        }

        protected override void Update()
        {
            UIPickupableObject item;
            // Does nothing while the focused element is not an item slot, so the last text stays
            // shown.
            if ((item = Root.SelectedElement as UIPickupableObject) != null)
            {
                title.SetText(item.PickupableObject.DisplayName);

                // The used check comes first, so an effigy that is both used and out of stock
                // shows the used note.
                if (combat.UsedEffigies.Contains((ItemLookup)item.PickupableObject.UniqueID))
                {
                    description.SetText(TextManager.Get("UI_Combat_AlreadyUsedEffigy"));
                }
                else if (item.Disabled != DisabledValues.False)
                {
                    description.SetText(TextManager.GetSub("UI_Combat_NotHaveEffigy", item.PickupableObject.DisplayName));
                }
                else
                {
                    // UniqueID is cast back to ItemLookup to find the description index; an item
                    // missing from Effigies would give -1 and the lookup would throw.
                    description.SetText(TextManager.Get(EffigyDescriptions[Effigies.IndexOf((ItemLookup)item.PickupableObject.UniqueID)]));
                }
            }
        }
    }
}
