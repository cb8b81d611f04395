/*
 * Shows a home's mailbox as a panel with one clickable row per active resident, each row listing
 * the item IDs that resident wants. Choosing a row opens the gift screen for that resident. The
 * root is tagged so RootIfInList can find an open mailbox panel among the manager's roots. The
 * wanted items are rebuilt when the panel is built and again whenever a deeper root returns to it.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Screens
{
    class MailboxOwners : UIElementBase
    {
        const string ROOT_TAG = "MailboxOwnersRootTag";
        List<UISimRow> simRows;
        /// <summary>
        /// Returns the first root carrying ROOT_TAG, or null when no mailbox panel is open.
        /// </summary>
        public static UIRoot RootIfInList()
        {
            foreach (UIRoot u in MonoProtoFramework.NewUI.UIManagerBase.Instance.Roots)
                if (u.Tag == ROOT_TAG)
                    return u;
            return null;
        }
        public static void Open(int homeId)
        {
            var newRoot = MonoProtoFramework.NewUI.UIManagerBase.Instance.AddNewRoot(false, true, true);
            newRoot.Tag = ROOT_TAG;
            // Clicking outside the panel closes this root.
            newRoot.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
            new MailboxOwners(newRoot, homeId);
        }
        /// <summary>
        /// homeId indexes both the home lookup and the house management table.
        /// </summary>
        private MailboxOwners(UIElementBase parent, int homeId) : base(parent, new Rectangle(0, 0, 0, 0))
        {
            var home = GameStatePlayGame.Overview.HomeLookup[homeId];
            var info = GameStatePlayGame.monumentManagement.Houses[homeId];
            var npcIds = info.ActiveNPCS;

            var container = new UIEmpty(parent, new Point(0, 8)).Align(Aligns.Center);
            var outline = new UINineSlice(container, UINineSlice.Types.Mailbox, new Rectangle(0, 0, 240, 214), default(UINineSliceBase.Modes), true).Align(Aligns.Center);
            new UISprite(outline, "UI/Misc", "mailbox_pole", new Point(0, 80)).Align(Aligns.BottomCenter);
            int yPos = 16;
            simRows = new List<UISimRow>();
            // Rows are stacked from y = 16, each placed below the last by its own height and 32
            // pixels narrower than the panel.
            for (int i = 0; i < npcIds.Count; i++)
            {
                // Copied into a local so each row's callback keeps its own resident's ID.
                int simId = npcIds[i];
                var npc = SimManager.PermanentSimLookup[simId] as ScriptSim_NPC;
                var simRow = new UISimRow(outline, yPos, outline.Offset.Width - 32, npc, false, UISimRow.Modes.Button, () => ChooseSim(simId));
                simRows.Add(simRow);
                yPos += simRow.Offset.Height;
            }

            RefreshItemsWanted();

            var button = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Close", UIManagerBase.Actions.DecisionNegative);
            button.Activated += Manager.RequestCloseRoot;
        }

        /// <summary>
        /// Rebuilds the wanted lists after a deeper screen, such as the gift screen, closes back to
        /// this one.
        /// </summary>
        protected override void ReturnFromDeeperRootB()
        {
            RefreshItemsWanted();
        }
        /// <summary>
        /// Each row is cleared first and then refilled, so rows whose sim is not an NPC end up with
        /// no items.
        /// </summary>
        private void RefreshItemsWanted()
        {
            foreach (var simRow in simRows)
            {
                simRow.ResetItems();
                if (simRow.Sim is ScriptSim_NPC npc)
                {
                    foreach (ItemRequest itemRequest in npc.GetItemsWantedList(null, true))
                    {
                        simRow.AddItem(itemRequest.UID);
                    }
                }
            }
        }

        private void ChooseSim(int simId)
        {
            PreGift.Open(SimManager.PermanentSimLookup[simId] as ScriptSim_NPC, false);
        }

        protected override void Update()
        {
            // Draws on the top layer while this root or an overlay is current, otherwise just
            // below the top layer.
            Root.MainLayer = Root.IsCurrentRootOrOverlay ? UIRoot.MainLayers.TopLayer : UIRoot.MainLayers.AboveMainlayerButBelowTopLayer;
        }
    }
}
