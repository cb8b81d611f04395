/*
 * Stacks labels, buttons and controls downward in a fixed-width column. Each Add method places its
 * element at the running y cursor, moves the cursor down by the element's height plus the spacing,
 * and sets the list's height to the new cursor. Because the cursor only grows, elements appear in
 * the order they are added, and RemoveAllChildren resets it to start again from the top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI
{
    internal class ElementList : UIElementBase
    {
        private int spacing;
        /// <summary>
        /// Running Y position for the next element, which is also the list's height after each add.
        /// </summary>
        private int y;
        public ElementList(UIElementBase parent, Point position, int width, int spacing = 4) : base(parent, new Rectangle(position.X, position.Y, width, 0))
        {
            this.spacing = spacing;
        }

        /// <summary>
        /// Adds a gap of twice the spacing, but at least 8 pixels: spacing 4 gives 8, and spacing
        /// 10 gives 20. The height is only updated by the next add.
        /// </summary>
        public void AddSpace()
        {
            y += Math.Max(4, spacing) * 2;
        }

        public UILabel AddStatLabel(string key, int stat)
        {
            return AddStatLabel(key, StringCache.Get(stat));
        }

        public UILabel AddStatLabel(string key, string statText)
        {
            // The key text takes the left two-thirds and the value takes the right third, so a
            // width of 300 splits into 200 and 100.
            var label = new UILabel(this, "", new Rectangle(0, y, Offset.Width / 3 * 2, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Font_Report_Floyd, false, true) { TruncateWithEllipsis = true };
            var label2 = new UILabel(this, "", new Rectangle(label.Offset.Width, y, Offset.Width / 3, 16), UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Font_Report_Floyd);
            label.SetText(TextManager.Get(key));
            label2.SetText(statText);

            // Only the left label's height advances the cursor, since both labels share the same
            // row.
            y += label.Offset.Height + spacing;
            Offset.Height = y;
            return label;
        }
        public UILabel AddLabel(string key, UILabel.TextHAlignments align = UILabel.TextHAlignments.Left, bool bold = false)
        {
            var label = new UILabel(this, "", new Rectangle(0, y, Offset.Width, 16), align, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Font_Report_Floyd, bold, true) { TruncateWithEllipsis = true };
            label.SetText(TextManager.Get(key));
            y += label.Offset.Height + spacing;
            Offset.Height = y;
            return label;
        }

        public UILabel AddLabelText(string text, UILabel.TextHAlignments align = UILabel.TextHAlignments.Left)
        {
            var label = new UILabel(this, "", new Rectangle(0, y, Offset.Width, 16), align, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Font_Report_Floyd, false, true) { TruncateWithEllipsis = true };
            label.SetText(text);
            y += label.Offset.Height + spacing;
            Offset.Height = y;
            return label;
        }

        /// <summary>
        /// Resets the cursor so later elements start at the top again. Offset.Height keeps its old
        /// value until the next add.
        /// </summary>
        public void RemoveAllChildren()
        {
            children.Clear();
            y = 0;
        }

        public UIButton AddButton(string text, Action action)
        {
            var button = new UIButton(this, 0, y, Offset.Width, text, 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press);
            button.Activated += action;
            y += button.Offset.Height + spacing;
            Offset.Height = y;
            return button;
        }

        /// <summary>
        /// Moves an existing element into this list and overrides its Y position, but keeps its X
        /// and its height.
        /// </summary>
        public UIElementBase AddElement(UIElementBase element)
        {
            element.SetParent(this);
            element.Offset.Y = y;
            y += element.Offset.Height + spacing;
            Offset.Height = y;
            return element;
        }

        /// <summary>
        /// Shows the item as a text tag built from its UniqueID.
        /// </summary>
        public UIElementBase AddItem(PickupableObject obj)
        {
            var element = AddLabelText(StringCache.GetItemTag(obj.UniqueID));
            return element;
        }

        /// <summary>
        /// Shows the reward name only when the player already owns it: a learned skill for skill
        /// rewards, or at least one item in the inventory for item rewards. Otherwise it shows the
        /// unknown placeholder. The result is always selectable.
        /// </summary>
        public UIElementBase AddSkill(SkillLine skill)
        {
            UILabel element;
            if (skill.GivesSkill && GameStatePlayGame.saveData.PlayerData.HasSkill((SkillID)skill.RewardUID))
            {
                element = AddLabelText(skill.GetSkillName());
            }
            else if (!skill.GivesSkill && GameStatePlayGame.player.Inventory.GetItemIDCount(skill.RewardUID) > 0)
            {
                // Passes the item's display-name key, which AddLabel then resolves through
                // TextManager.
                element = AddLabel(LootManager.FullItemLookup[skill.RewardUID].DisplayNameKey());
            }
            else
            {
                element = AddLabelText(LabelHelper.UNKNOWN);
            }

            element.Selectable = true;
            return element;
        }

        /// <summary>
        /// Each control below receives the current cursor as its position and the full list width,
        /// then advances the cursor by its own height.
        /// </summary>
        public UISlider AddSlider(string text, int maxValue, int defaultValue, Action<int> setAction)
        {
            var element = new UISlider((this), text, maxValue, defaultValue, setAction, new Point(0,y), Offset.Width, 64);
            y += element.Offset.Height + spacing;
            Offset.Height = y;
            return element;
        }

        public UICheckBox AddCheckBox(string text, bool defaultState, Action<bool> setAction)
        {
            var element = new UICheckBox(this,text, new Point(0,y), Offset.Width, defaultState, setAction);
            y += element.Offset.Height + spacing;
            Offset.Height = y;
            return element;
        }

        public UIRemapper AddKeyMap(string text, MappingLookup lookup, bool forGamepad)
        {
            var element = new UIRemapper(this, text, new Point(0, y), Offset.Width, lookup, forGamepad);
            y += element.Offset.Height + spacing;
            Offset.Height = y;
            return element;
        }

        public UISideList AddSideList(string text, List<string> values, int defaultState, Action<int> setAction)
        {
            var element = new UISideList(this, text, values, new Point(0,y), Offset.Width, defaultState, setAction);
            y += element.Offset.Height + spacing;
            Offset.Height = y;
            return element;
        }
    }
}
