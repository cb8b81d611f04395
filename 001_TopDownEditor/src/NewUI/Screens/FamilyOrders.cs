/*
 * Family ledger screen for the player's partner and their spawned, non-baby children. Open
 * collects their ids and opens nothing when none qualify. The constructor builds three side tabs
 * (orders, experience, gathering) and a top row with one tab per sim, then passes that same top
 * tab set to each panel class so they share the selected sim. Bottom hints close the root, show
 * help for the current side tab, and toggle mood display on the orders panel. Update hides the
 * mood toggle unless the orders tab is selected.
 */
namespace TopDownEditor.NewUI.Screens
{
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;
    using MonoProtoFramework.NewUI;
    using System.Collections.Generic;

    internal class FamilyOrders : UIElementBase
    {
        private TabbedPanels sideTabs;
        private UI_ControlHint toggleMood;
        private FamilyOrders_Orders orders;

        #region Open
        public static void Open()
        {
            List<int> list = new List<int>();
            // A negative partner id means there is no partner.
            if (GameStatePlayGame.saveData.PlayerData.Partner >= 0)
            {
                list.Add(GameStatePlayGame.saveData.PlayerData.Partner);
            }
            for (int i = 0; i < GameStatePlayGame.saveData.PlayerData.Children.Count; i++)
            {
                if (GameStatePlayGame.saveData.PlayerData.Children[i].ShouldSpawn())
                {
                    int uID = GameStatePlayGame.saveData.PlayerData.Children[i].UID;
                    // A child is listed only when its spawn check passes, it is in
                    // PermanentSimLookup and it is not a baby.
                    if (SimManager.PermanentSimLookup.ContainsKey(uID) && !SimManager.PermanentSimLookup[uID].IsBaby())
                    {
                        list.Add(GameStatePlayGame.saveData.PlayerData.Children[i].UID);
                    }
                }
            }
            // With no one to manage, no root is created.
            if (list.Count == 0)
            {
                return;
            }
            UIRoot rootScreen = UIManager.Instance.AddNewRoot(false, true, true);
            FamilyOrders elements = new FamilyOrders(rootScreen, list);
        }
        #endregion

        private FamilyOrders(UIElementBase parent, List<int> NPCs) : base(parent, false)
        {
            UIElementBase outer = new UIEmpty(Root, new Rectangle(16, 46, 528, 298)).Align(Aligns.Center);
            sideTabs = new TabbedPanels(outer, new Point(2, 0), TabbedPanels.Styles.Side, null);

            // Panels are added in this order, so panel id 0 is orders; the help hint and Update
            // rely on that.
            UIElementBase orderPanel = sideTabs.AddPanel("orders", "orders", "UI_FamilyLedger_Orders", null, -4, -16, false, TabbedPanels.SideColors.Orange);
            UIElementBase xpPanel = sideTabs.AddPanel("experience", "xp", "UI_FamilyLedger_Experience", null, -4, -16, false, TabbedPanels.SideColors.Blue);
            UIElementBase gatheringPanel = sideTabs.AddPanel("gathering", "gathering", "UI_FamilyLedger_Gathering", null, -4, -16, false, TabbedPanels.SideColors.Green);

            TabbedPanels unitTabs = new TabbedPanels(outer, Point.Zero, TabbedPanels.Styles.Top, new Point(2, -15));

            foreach (int simId in NPCs)
            {
                ScriptSimBase sim = SimManager.PermanentSimLookup[simId];
                // The avatar has no parent; it only supplies the sprite used as the tab icon, and
                // the tab id is the sim's UniqueID as text.
                UISim uISim = new UISim(null, sim.UniqueID, new Point(), true, UISim.Types.Avatar, UISim.Outlines.None, null, false, null);
                unitTabs.AddTabWithoutPanel(string.Format("{0}", sim.UniqueID), null, sim.Name, null, TabbedPanels.SideColors.Green, uISim.UISprite.Sprite);
            }

            // The orders panel is kept in a field so ToggleMood can flip its mood display.
            orders = new FamilyOrders_Orders(orderPanel, unitTabs);
            new FamilyOrders_Gathering(gatheringPanel, unitTabs);
            new FamilyOrders_Experience(xpPanel, unitTabs);

            // Runs after all panels are built so every tab is drawn behind its panel.
            sideTabs.SendTabsBehindPanels();

            UI_ControlHint bottomLeftCloseButton = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Close", MonoProtoFramework.NewUI.UIManagerBase.Actions.Back);
            bottomLeftCloseButton.Activated += base.Manager.RequestCloseRoot;
            UI_ControlHint bottomRightHelpButton = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Help", MonoProtoFramework.NewUI.UIManagerBase.Actions.Alt2);
            bottomRightHelpButton.Activated += () =>
            {
                // Panel 0 shows the orders help; any other panel, experience included, shows the
                // gathering help.
                if (sideTabs.CurrentPanelId == 0)
                {
                    PopUpBoxPrefab.PopUpScrollingText(TextManager.Get("UI_FamilyLedger_Orders_Help"), null, null, UIRoot.ClickOutsideActions.OnePress, 320, 256, true, null);
                    return;
                }
                PopUpBoxPrefab.PopUpScrollingText(TextManager.Get("UI_FamilyLedger_Gathering_Help"), null, null, UIRoot.ClickOutsideActions.OnePress, 320, 256, true, null);
            };

            toggleMood = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_FamilyLedger_ShowMood", MonoProtoFramework.NewUI.UIManagerBase.Actions.Alt1);
            toggleMood.Activated += ToggleMood;
        }

        void ToggleMood()
        {
            // The hint is relabelled with the action the next press will perform: after turning
            // mood on, it reads "hide".
            orders.ShowMood = !orders.ShowMood;
            toggleMood.SetText(TextManager.Get(orders.ShowMood ? "UI_FamilyLedger_HideMood" : "UI_FamilyLedger_ShowMood"));
        }

        protected override void Update()
        {
            // Checked every frame, so the toggle appears only while the orders tab is active.
            toggleMood.Visible = sideTabs.CurrentPanelId == 0;
        }
    }
}
