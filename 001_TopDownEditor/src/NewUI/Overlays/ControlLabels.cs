/*
 * Shows a bottom-right stack of hints that pair a key, button or mouse glyph with a localized
 * action name, for the controls that apply to the player right now. The outer element builds a
 * fixed set of child labels once. On each update it hides them all, then re-enables the labels
 * whose action fits the current player state: a held item, riding, interact text or the outhouse
 * teleport. Finally it restacks the visible labels upward, 16 pixels apart. Each child label
 * redraws its glyph from the keybinding table or its mouse button, and looks up its text again
 * only when its key changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Overlays
{
    class ControlLabels : UIElementBase
    {
        /// <summary>
        /// The list order is the bottom-to-top stacking order used at the end of Update, and both
        /// Label lookups return the first match in this order.
        /// </summary>
        List<ControlLabel> labels;
        
        public ControlLabels(UIElementBase parent) : base(parent, new Rectangle(12, 12, 0, 0))
        {
            // The hints are display-only, so they don't take mouseover.
            this.IgnoreMouseover = true;
            this.Align(Aligns.BottomRight);
            labels = new List<ControlLabel>(8);
            // Dismount is added first, so when it is visible it sits lowest in the stack.
            labels.Add(new ControlLabel(this, MappingLookup.GAME_DISMOUNT));
            foreach (MappingLookup hotBarButton in ButtonSlots.HotBarButtons)
                labels.Add(new ControlLabel(this, hotBarButton));
            labels.Add(new ControlLabel(this, MappingLookup.GAME_ACTION));
            labels.Add(new ControlLabel(this, MappingLookup.GAME_ALT_USE));
            labels.Add(new ControlLabel(this, Mouse.Right));
            labels.Add(new ControlLabel(this, Mouse.Middle));
            labels.Add(new ControlLabel(this, Mouse.Left));
            labels.Add(new ControlLabel(this, MappingLookup.GAME_INTERACT));
        }

        /// <summary>
        /// A linear search by mapping that returns null when no label carries the mapping. Callers
        /// use the result without a null check, so every mapping passed in must be one added in the
        /// constructor.
        /// </summary>
        ControlLabel Label(MappingLookup mapping)
        {
            foreach (ControlLabel label in labels)
                if (label.Mapping == mapping)
                    return label;
            return null;
        }

        /// <summary>
        /// A linear search by mouse button. Labels built from a mapping carry Mouse.None, so only
        /// the three mouse labels can match Left, Right or Middle.
        /// </summary>
        ControlLabel Label(Mouse mouse)
        {
            foreach (ControlLabel label in labels)
                if (label.Mouse == mouse)
                    return label;
            return null;
        }

        protected override void Update()
        {
            // All hints are hidden while another UI root is open or queued to open.
            if (Manager.HasCurrentRootOrRootToAdd)
            {
                Visible = false;
                return;
            }
            if (!ConfigSetup.ShowTooltips)
            {
                Visible = false;
                return;
            }
            Visible = true;
            // In gamepad display mode the stack starts 104 pixels higher than it does with
            // keyboard and mouse.
            if (UIManagerBase.GamepadDisplayMode)
                Offset.Location = new Point(-8, -112);
            else
                Offset.Location = new Point(-8, -8);
            SlotMappingBase nonCombatMapping = GameStatePlayGame.saveData.PlayerData.SavedSlots.ActiveNonCombatMapping;
            SlotMappingBase nonCombatMap = nonCombatMapping?.slotMapping;
            PlayerEntity player = GameStatePlayGame.player;
            Component_Action actions = player.ActionComponent;
            // With no item in the active non-combat slot, a loose object held in the hands
            // supplies the trigger and bumper actions instead.
            if (nonCombatMap == null && actions.HoldingLooseObject)
                nonCombatMap = actions.PickupThrowable;
            // Every label starts hidden each frame, and SetTextKey makes a label visible only for
            // a non-empty key. When two checks below set the same label, the later one wins; for
            // example, a usable held item replaces the trigger action on GAME_ACTION.
            foreach (ControlLabel cl in labels)
                cl.Visible = false;
            // The outhouse teleport hint takes precedence over the slot-item branch, but only
            // while hiding in an outhouse with the Turdis item.
            if (GameStatePlayGame.player.ObjToInteract?.type == InteractType.Outhouse && GameStatePlayGame.player.IsPlayerMode(PlayerMode.HidingInObject) && GameStatePlayGame.HasFairweatherItem(FairweatherItemID.Turdis))
                Label(MappingLookup.GAME_ALT_USE).SetTextKey("UI_Tool_Teleport");
            else if (nonCombatMap != null)
            {
                // On a controller, a slot matching Y gives HOTBAR_2, one matching B gives
                // HOTBAR_3, and anything else stays HOTBAR_1. On PC, index i in PC_Mappings maps
                // to HotBarButtons[i]; for example, a match at PC_Mappings[2] puts "UI_PutAway" on
                // HotBarButtons[2].
                MappingLookup itemLookup = MappingLookup.HOTBAR_1;
                if (BaseGame.LastUsedController)
                {
                    if (player.buttonSlots.ActiveNonCombatMapping?.slotMapping == player.buttonSlots.Y_Mapping?.slotMapping)
                        itemLookup = MappingLookup.HOTBAR_2;
                    else if (player.buttonSlots.ActiveNonCombatMapping?.slotMapping == player.buttonSlots.B_Mapping?.slotMapping)
                        itemLookup = MappingLookup.HOTBAR_3;
                }
                else
                    for (int index = 0; index < player.buttonSlots.PC_Mappings.Length; ++index)
                        if (nonCombatMap == player.buttonSlots.PC_Mappings[index].slotMapping)
                        {
                            itemLookup = ButtonSlots.HotBarButtons[index];
                            break;
                        }
                Label(itemLookup).SetTextKey("UI_PutAway");
                string rTrigger = nonCombatMap.GetRightTriggerAction();
                string rBumper = nonCombatMap.GetRightBumperAction();
                // With a gamepad, the trigger and bumper actions go on GAME_ACTION and
                // GAME_ALT_USE. With a mouse, the trigger action moves to right-click.
                if (UIManagerBase.GamepadDisplayMode)
                {
                    Label(MappingLookup.GAME_ACTION).SetTextKey(rTrigger);
                    Label(MappingLookup.GAME_ALT_USE).SetTextKey(rBumper);
                }
                else
                {
                    Label(Mouse.Right).SetTextKey(rTrigger);
                    Label(MappingLookup.GAME_ALT_USE).SetTextKey(rBumper);
                }
            }
            if (player.IsRiding())
                Label(MappingLookup.GAME_DISMOUNT).SetTextKey("UI_Dismount");
            // The interact text goes on GAME_INTERACT with a gamepad or on left-click with a
            // mouse, and is suppressed during a mini-game.
            if (player.CurrentAButtonText.Length > 0 && !MiniGame.Active)
            {
                if (UIManagerBase.GamepadDisplayMode)
                    Label(MappingLookup.GAME_INTERACT).SetTextKey(player.CurrentAButtonText);
                else
                    Label(ControlLabels.Mouse.Left).SetTextKey(player.CurrentAButtonText);
            }
            if (actions.CanUseHeldItem())
                Label(MappingLookup.GAME_ACTION).SetTextKey(actions.objInHands.IsFood() ? "UI_Eat" : "UI_Use");
            // With keyboard and mouse, holding an object turns right-click into Throw, which
            // replaces any trigger action set above.
            if (actions.objInHands != null && !MiniGame.Active && !UIManagerBase.GamepadDisplayMode)
                Label(ControlLabels.Mouse.Right).SetTextKey("UI_Throw");
            // Visible labels are placed at -16, -32, -48 and so on, in list order. If only
            // dismount and interact are visible, they land at -16 and -32. The position is
            // refreshed only when the offset actually changes.
            int labelY = -16;
            foreach (ControlLabel label in labels)
            {
                if (label.Visible)
                {
                    if (label.Offset.Y != labelY)
                    {
                        label.Offset.Y = labelY;
                        label.UpdatePosition(true);
                    }
                    labelY -= 16;
                }
            }
        }
        
        public enum Mouse
        {
            /// <summary>
            /// Left, Middle and Right pick the click glyph; None marks a label that isn't tied to a
            /// mouse button.
            /// </summary>
            Left,
            Middle,
            Right,
            None
        }

        class ControlLabel : UIElementBase
        {
            /// <summary>
            /// The action name is right-aligned to end 24 px left of the origin, and the glyph is
            /// left-aligned from 20 px left of it, so each row reads name then glyph.
            /// </summary>
            UILabel label;
            UILabel keyboardLabel;
            /// <summary>
            /// Holds the last key passed to SetTextKey, so the localized text is fetched only when
            /// the key changes.
            /// </summary>
            string current;
            public MappingLookup Mapping { get; private set; }
            public Mouse Mouse { get; private set; }
            public Buttons? Button { get; private set; }

            public ControlLabel(UIElementBase parent, MappingLookup mapping) : base(parent, new Rectangle())
            {
                this.label = new UILabel(this, "", new Point(-24, 0), UILabel.TextHAlignments.Right, style: TextStyleEnum.Small);
                this.keyboardLabel = new UILabel(this, "", new Point(-20, 0), UILabel.TextHAlignments.Left, style: TextStyleEnum.Small);
                this.Mapping = mapping;
                this.Mouse = ControlLabels.Mouse.None;
            }

            public ControlLabel(UIElementBase parent, Mouse mouse) : base(parent, new Rectangle())
            {
                this.label = new UILabel(this, "", new Point(-24, 0), UILabel.TextHAlignments.Right, style: TextStyleEnum.Small);
                this.keyboardLabel = new UILabel(this, "", new Point(-20, 0), UILabel.TextHAlignments.Left, style: TextStyleEnum.Small);
                this.Mouse = mouse;
                this.Mapping = MappingLookup.NONE;
            }

            public ControlLabel(UIElementBase parent, Buttons button) : base(parent, new Rectangle())
            {
                this.label = new UILabel(this, "", new Point(-24, 0), UILabel.TextHAlignments.Right, style: TextStyleEnum.Small);
                this.keyboardLabel = new UILabel(this, "", new Point(-20, 0), UILabel.TextHAlignments.Left, style: TextStyleEnum.Small);
                this.Mouse = ControlLabels.Mouse.None;
                this.Mapping = MappingLookup.NONE;
                this.Button = new Buttons?(button);
            }

            /// <summary>
            /// In gamepad mode a fixed Button glyph is drawn first, then the mapped gamepad button
            /// overwrites it when a Mapping is set. Otherwise the glyph is the mouse click if one
            /// is set, or else the bound keyboard key.
            /// </summary>
            protected override void Update()
            {
                if (UIManagerBase.GamepadDisplayMode)
                {
                    if (Button.HasValue)
                        keyboardLabel.SetText(StringCache.GetButtonForFont(Button.Value));
                    if (Mapping != MappingLookup.NONE)
                        keyboardLabel.SetText(StringCache.Get(GameStatePlayGame.keybindings.BindingLookup[Mapping].mappedButton));
                }
                else if (Mouse == ControlLabels.Mouse.Left)
                    keyboardLabel.SetText(TextDraw.LEFTCLICK);
                else if (Mouse == ControlLabels.Mouse.Right)
                    keyboardLabel.SetText(TextDraw.RIGHTCLICK);
                else if (Mouse == ControlLabels.Mouse.Middle)
                    keyboardLabel.SetText(TextDraw.MIDDLECLICK);
                else if (Mapping != MappingLookup.NONE)
                    keyboardLabel.SetText(TextDraw.GetKeyCode(GameStatePlayGame.keybindings.BindingLookup[Mapping].mappedkey)); 
            }

            public void SetTextKey(string key)
            {
                // Null is treated like an empty key, which hides the label.
                if (key == null)
                    key = "";
                Visible = key.Length > 0;
                label.Align(Aligns.CenterRight);
                // Calling it again with the same key skips the text lookup. A new key fetches
                // localized text and runs Update at once, so the glyph doesn't lag a frame.
                if (key != current)
                {
                    current = key;
                    label.SetText(key.Length > 0 ? TextManager.Get(key) : "");
                    Update();
                }
            }
        }
    }
}
