/*
 * Builds small pop-up screens for the shop. ShopPlinthQuestion.Open shows a stall plinth's item,
 * quantity and price. Its actions open the gifting screen to replace the item, open the price
 * editor, go back, or clear the plinth. Marriage.Open shows a paper panel with an optional title
 * and a body text, which closes on any input. Both classes have the same DisplayChooser: a root
 * that does not pause time, with a "choose" hint that runs a given action and then closes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Linq;
using TopDownEditor.NewUI.Screens;
using ww = Microsoft.Xna.Framework;

namespace TopDownEditor.NewUI.Prefabs
{
    class ShopPlinthQuestion
    {
        static public void  Open(InteractableObject obj)
        {
            Component_Stall stall = obj.stall;
            // Objects without a stall open nothing.
            if (stall == null)
                return;

            string s;
            // A quality above zero is included in the item tag.
            if (stall.quality > 0)
                s = StringCache.GetItemTag(stall.ItemToSell, stall.quality);
            else
                s = StringCache.GetItemTag(stall.ItemToSell);

            // A quantity of 3 appends " x3"; a single item shows no count.
            if (stall.quantity > 1)
                s += string.Format(" x{0}", obj.stall.quantity);

            // The main button closes this pop-up and opens the gifting screen for the same object.
            // The text and price fill the box's body.
            PopUpBoxPrefab box = PopUpBoxPrefab.PopUpSimpleText("UI_GoodsStore_Plinth", "UI_Replace", delegate
            {
                UIManagerBase.Instance.RequestCloseRoot();
                Screens.Gifting.Open(obj);
            }, 0, UIRoot.ClickOutsideActions.Close, 180, s, StringCache.Get(obj.stall.setPrice));

            box.AddButton("UI_Lemon_ChangePrice", delegate() 
            {
                box.Manager.RequestCloseRoot();
                // The price editor is opened with the stall's current item and quality.
                Screens.StallQuantityCost.Open(obj, stall.ItemToSell, stall.quality, false);
            }, UIManagerBase.Actions.Start, 96);

            // Both hints share the bottom-right corner.
            UI_ControlHint back = new UI_ControlHint(box.Root, UIRoot.Corners.BottomRight, "UI_Back", UIManagerBase.Actions.Back);
            back.Activated += box.Manager.RequestCloseRoot;

            UI_ControlHint clear = new UI_ControlHint(box.Root, UIRoot.Corners.BottomRight, "UI_GoodsStore_ClearPlinth", UIManagerBase.Actions.Select);
            clear.Activated += delegate 
            {
                box.Manager.RequestCloseRoot();
                // The pop-up closes before SetShopPlinth resets the stall.
                stall.SetShopPlinth(-1, 0, 1, 1);
            };
        }

        public static void DisplayChooser(Action action)
        {
            UIRoot r = UIManagerBase.Instance.AddNewRoot(true, true);
            r.BlurGameWorld = Blurer.Modes.None;
            r.IsPausingTime = false;
            r.CentralBottomControlHintOffset = -40;
            UI_ControlHint t = new UI_ControlHint(r, UIRoot.Corners.CentreBottom, "UI_Choose", UIManagerBase.Actions.Start);
            t.Activated += action;
            // Handlers of a multicast delegate run in the order they were added, so the action
            // runs before the root closes.
            t.Activated += r.Manager.RequestCloseRoot;

            // The hint starts hidden and appears through AnimateIn.
            t.Visible = false;
            t.AnimateIn(UIElementBase.AnimationTypes.Both, 1, 1, 120);
        }
    }

    class Marriage
    {
        static public void Open( string titleKey, string textKey, bool blurBack)
        {
            UIRoot r = UIManagerBase.Instance.AddNewRoot(false, true);
            r.CloseOnAnyInput();

            // With blur the panel is centred; without it, the panel sits 96 px lower.
            r.BlurGameWorld = blurBack? Blurer.Modes.Subtle: Blurer.Modes.None;

            UIElementBase overlay = new UINineSlice(r, UINineSlice.Types.Paper_Decorated, new ww.Rectangle(0, blurBack ? 0 : 96, 300, 200), UINineSlice.Modes.AutoTile, true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Center);
            overlay.AddShadow(false);

            // No title is made for a null or empty key, and the body text then starts at y 16
            // instead of 48.
            UIElementBase title = string.IsNullOrEmpty(titleKey) ? null : new UILabel(overlay, TextManager.Get(titleKey), new ww.Point(0, 16),
                UILabel.TextHAlignments.Middle, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Book, true).Align(UIElementBase.Aligns.Middle);
            UILabel label = new UILabel(overlay, TextManager.Get(textKey), new ww.Rectangle(0, title == null ? 16 : 48, 250, 0),
                UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Book, false, true).Align(UIElementBase.Aligns.Middle) as UILabel;

            // Sets the panel height to fit the text: the label's top offset, plus its rendered
            // height, plus a 16 px margin. With a title and 100 px of text this gives 48 + 100 +
            // 16 = 164.
            overlay.Offset.Height = label.Offset.Y + label.RenderedHeight + 16;

        }

        /// <summary>
        /// Works the same as ShopPlinthQuestion.DisplayChooser: the action runs first, then the
        /// root closes.
        /// </summary>
        public static void DisplayChooser(Action action)
        {
            UIRoot r = UIManagerBase.Instance.AddNewRoot(true, true);
            r.BlurGameWorld = Blurer.Modes.None;
            r.IsPausingTime = false;
            r.CentralBottomControlHintOffset = -40;
            UI_ControlHint t = new UI_ControlHint(r, UIRoot.Corners.CentreBottom, "UI_Choose", UIManagerBase.Actions.Start);
            t.Activated += action;
            t.Activated += r.Manager.RequestCloseRoot;

            t.Visible = false;
            t.AnimateIn(UIElementBase.AnimationTypes.Both, 1, 1, 120);
        }
    }
}
