/*
 * Builds a pop-up progress panel. Open adds a new UI root that closes on outside clicks and
 * centres the panel on it. The constructor lays out a backdrop and three icon buttons that open
 * skills, achievements and a misc-stats pop-up. It also adds five stat rows counted from save data
 * and a renown column with a bar, a vase sprite and ten grandmaster item slots. Update runs per
 * frame to pulse the bar glow and the vase animation from BrassDisplay.FlashRepAlpha. The misc
 * pop-up opens its own root, which closes on any input, and lists lifetime counters.
 */
using Microsoft.Xna.Framework;

using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Overlays;
using TopDownEditor.NewUI.Screens.Ledger;
using static TopDownEditor.NewUI.Overlays.MainOverlay;

namespace TopDownEditor.NewUI.Screens
{
    class PlayerProgress : UIElementBase
    {
        public static void Open()
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.Default);
            // Clicking outside the panel closes the whole root, and the panel with it.
            root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;

            new PlayerProgress(root).Align(Aligns.Center);
        }

        PlayerProgress(UIElementBase parent)
            : base(parent, new Rectangle(0, 0, 459, 335))
        {
            // Display
            slice = new UINineSlice(this, UINineSlice.Types.Monument, new Rectangle(0, 0, Offset.Width, Offset.Height));

            // A lambda wraps Skills.Open because it takes an argument, while the button expects a
            // parameterless action.
            AddTopButton(new Rectangle(47, 48, 60, 60), () => Skills.Open(-1), "UI_Progress_Skill", "skills", null);
            AddTopButton(new Rectangle(118,48,60,60), Achievements.Open, "UI_Progress_Achievements", "achievements", null);
            // Every call passes null for text, so no caption label is drawn under these icons.
            AddTopButton(new Rectangle(189, 48, 60, 60), OpenMisc, "UI_Progress_Misc", "misc", null);

            // count NPCs
            int knownNPCs = 0;
            int totalNPCs = 0;

            // Dead sims, sims in the secret-character list and non-NPC sims are skipped. Known
            // counts only those whose name the player knows. With 12 NPC sims, one dead, one
            // secret and 7 names known, the row reads "7 / 10".
            foreach (ScriptSimBase sim in SimManager.PermanentSims)
            {
                if (UI_NPCOverview.SpecialSecretCharacter.Contains(sim.UniqueID))
                    continue;

                if (sim.IsDead())
                    continue;

                if (sim is ScriptSim_NPC)
                {
                    totalNPCs++;

                    if (GameStatePlayGame.player.KnowsInfo(InfoType.NAME, sim.UniqueID))
                    {
                        knownNPCs++;
                    }
                }
            }

            // count shops
            int totalShops = 0;
            int ownedShops = 0;

            // The two checks are independent: a shop counts as owned if IsPlayerOwned holds, and
            // toward the total only if CanPlayerBuy holds.
            foreach (Shop shop in SaveData.SavedShops)
            {
                if (shop.IsPlayerOwned())
                    ownedShops++;
                if (shop.CanPlayerBuy())
                    totalShops++;
            }

            // Rows are 32 pixels tall, stepped 36 apart. The five rows sit at y 112, 148, 184, 220
            // and 256, so the last ends at 288, level with the bottom of the renown column.
            int y = 112;
            AddText(new Rectangle(47, y, 202, 32), "UI_Progress_NPCs", string.Format("{0} / {1}", knownNPCs, totalNPCs));
            y += 36;
            AddText(new Rectangle(47, y, 202, 32), "UI_Progress_Items", $"{PlayerData.ItemsFound.Count}");
            y += 36;
            AddText(new Rectangle(47, y, 202, 32), "UI_Progress_Shops", $"{ownedShops} / {totalShops}");
            y += 36;
            AddText(new Rectangle(47, y, 202, 32), "UI_Progress_FairweatherItems", PlayerData.FairweatherItems.Count.Get());
            y += 36;
            // The singular text is used only when the tax amount is exactly 1. Any other amount
            // uses the plural key with the number substituted.
            AddText(new Rectangle(47, y, 202, 32), "UI_Progress_Tax", PlayerData.tax.GetTaxAmount() == 1 ? TextManager.Get("UI_Progress_FairweatherTaxYear") : TextManager.GetSub("UI_Progress_FairweatherTaxYears", PlayerData.tax.GetTaxAmount().Get()));

            AddRenown();

            // Feature
            new UI_ControlHint(base.Root, UIRoot.Corners.BottomLeft, "UI_Close", UIManagerBase.Actions.Back).Activated += Root.Manager.RequestCloseRoot;
        }

        /// <summary>
        /// Builds a selectable stone-slot frame with a paper button inset 5 pixels on each side, so
        /// a 60x60 rect gives a 50x50 button. The pressable feature lives on the button but is
        /// given the frame. Each state change moves the button 1 pixel down while Active and back
        /// to OriginalOffset otherwise.
        /// </summary>
        private void AddTopButton(Rectangle rect, System.Action action, string tooltip, string icon, string text)
        {
            UINineSlice slice = new UINineSlice(this, UINineSlice.Types.StoneSlot, rect) { Selectable = true };

            UINineSlice button = new UINineSlice(slice, UINineSlice.Types.Paper_Decorated, new Rectangle(5, 5, rect.Width - 10, rect.Height - 10));

            UIFeature_Pressable pressable = button.AddFeature(new UIFeature_Pressable(slice, UIManagerBase.Actions.Select)) as UIFeature_Pressable;
            pressable.SoundSet = UIFeature_Pressable.SoundSets.Box;
            pressable.Clicked += action;
            pressable.StateChanged += () => button.Offset.Y = button.OriginalOffset.Y + (pressable.State == UIFeature_Pressable.States.Active ? 1 : 0);

            new UISprite(button, SPRITEGROUP, icon).Align(Aligns.Center);

            if (tooltip != null)
                new Tooltip(slice, TextManager.Get(tooltip));

            if (text != null)
                new UILabel(button, text, new Point(0, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, int.MaxValue, UILabel.WriteStyles.Regular, TextStyleEnum.PLAYER_PROGRESS_BUTTON).Align(Aligns.BottomCenter);
        }

        /// <summary>
        /// Each row is a stone slot with the localised key text on the left at x 7, and the value
        /// right-aligned 8 pixels in from the right edge.
        /// </summary>
        private void AddText(Rectangle rect, string key, string value)
        {
            UINineSlice slice = new UINineSlice(this, UINineSlice.Types.StoneSlot, rect);

            new UILabel(slice, TextManager.Get(key), new Point(7, 9),
                UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Middle,
                int.MaxValue, UILabel.WriteStyles.Regular, TextStyleEnum.NPCNAME);

            new UILabel(slice, value, new Point(-8, 9),
                UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Middle,
                int.MaxValue, UILabel.WriteStyles.Regular, TextStyleEnum.NPCNAME).Align(Aligns.Right);
        }
        
        /// <summary>
        /// Fills a 146x240 column at x 266 with the renown bar, the vase, the level banner and the
        /// grandmaster item grid. With no grandmaster progress, the bar maximum is 1, the vase is
        /// tinted black, the fill is hidden, and the banner uses UI_ToolLevel_0. Otherwise the
        /// banner uses Level minus one, so Level 3 reads UI_ToolLevel_2.
        /// </summary>
        void AddRenown()
        {
            GrandmasterProgress gp = PlayerData.grandmasterProgress;
            UINineSlice slice = new UINineSlice(this, UINineSlice.Types.StoneSlot, new Rectangle(266, 48, 146, 240));

            // The vase and bar
            Bar bar = new Bar(slice, new Point(0,88), Bar.Color.Blue,
                gp == null ? 1 : gp.GetNonCumulativeRepTarget(), 124, Bar.Background.Black).Align(Aligns.TopCenter) as Bar;

            vase = new UISprite(slice, SPRITEGROUP, "gmvase_empty", new Point(0, 16)).Align(Aligns.TopCenter) as UISprite;

            if (gp == null)
            {
                vase.SetColor(Color.Black);
                bar.HideBar();
            }
            else
            {
                // Once the current goal is reached, the vase switches to the full animation, set
                // to frame 6.
                if (gp.HasReachedCurrentRepGoal())
                    vase.Sprite.SetAnimation(SPRITEGROUP, "gmvase_full", false, true).SetAnimationFrame(6);

                // The glow exists only when progress data exists. It starts transparent, and
                // Update fades it in and out.
                barGlow = new UISprite(bar, SPRITEGROUP, "bar_full", new Point(0, -1));
                barGlow.SetColor(Color.Transparent);

                new UILabel(bar, string.Format("{0} / {1}", gp.NonCumulativeRep(), gp.GetNonCumulativeRepTarget()),
                    new Point(0, 16), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, int.MaxValue,
                        UILabel.WriteStyles.Regular, TextStyleEnum.NPCNAME).Align(Aligns.Center);

                // A rep of zero hides the fill instead of setting it to 0.
                if (gp.NonCumulativeRep() == 0)
                    bar.HideBar();
                else
                    bar.Set(gp.NonCumulativeRep());
            }

            // The label
            UIElementBase renownText = new ThreeSlice(slice, "UI/ThreeSlice", "banner_renown", new Point(0, 130),
                174, TextManager.Get(string.Format("UI_ToolLevel_{0}", gp == null ? 0 : gp.Level - 1)), 2).Align(Aligns.TopCenter);

            // Ten slots form two rows of five: x is 10 + (i % 5) * 26 and y is 174 + (i / 5) * 30,
            // so i = 7 sits at (62, 204). The bound of 10 matches the ten entries of
            // GrandmasterItems.
            for (int i = 0; i < 10; i++)
            {
                PickupableObject item = LootManager.FullItemLookup[(int)GrandmasterItems[i]];
                // An item counts as found when the inventory holds at least one. Found items get a
                // tooltip, and the rest are drawn as black silhouettes.
                bool found = GameStatePlayGame.player.Inventory.GetItemIDCount(item.UniqueID) > 0;

                UIPickupableObject ui = new UIPickupableObject(slice, item,
                    UIPickupableObject.Features.None, null, new Point(10 + i % 5 * 26, 174 + i / 5 * 30), false);
                ui.DoNotExpandSize();
                ui.Selectable = true;
                ui.DrawQuantity = UIPickupableObject.NumberModes.None;
                ui.DrawStars = false;

                if (found)
                    ui.AddTooltip();
                else
                    ui.Color = Color.Black;
            }
        }

        /// <summary>
        /// The order here fixes each item's slot position in the grid, filling the top row first.
        /// </summary>
        static readonly ItemLookup[] GrandmasterItems = new ItemLookup[]
        {
            ItemLookup.Friendship_Ring,
            ItemLookup.Torc_of_Return,
            ItemLookup.Cabaret_du_Fae_token,
            ItemLookup.Rainstick,
            ItemLookup.Deep_Mine_Key,
            ItemLookup.Blizzard_Staff,
            ItemLookup.Music_Box,
            ItemLookup.Lightning_Rod,
            ItemLookup.Glass_Lens_V,
            ItemLookup.Vorpal_Sword_Mould,
        };
        /// <summary>
        /// Holds the panel's backdrop; AddTopButton and AddText declare locals with the same name
        /// that hide this field.
        /// </summary>
        UIElementBase slice;
        /// <summary>
        /// Opens a 256x320 message box with a scroll box inset 8 pixels at the sides and 16 at top
        /// and bottom, giving 240x288. The list inside is 16 pixels narrower again. AddSpace calls
        /// separate family, tax, fishing and combat groups.
        /// </summary>
        void OpenMisc()
        {
            UIRoot root = base.Manager.AddNewRoot(false, sound: UIRoot.SoundSets.None);
            root.CloseOnAnyInput();

            UIElementBase background = new UINineSlice(root, UINineSlice.Types.Message_Generic, new Rectangle(0, 0, 256, 320)).Align(Aligns.Center);

            UIScrollableBox elementBox = new UIScrollableBox(background,
                new Rectangle(8, 16, background.Offset.Width - 16, background.Offset.Height - 32),
                scrollBar: ScrollBar.Styles.Inventory);

            ElementList list = new ElementList(elementBox, new Point(4, 0), elementBox.Offset.Width - 16).Align(Aligns.TopCenter) as ElementList;

            list.AddLabel("UI_Progress_Misc", UILabel.TextHAlignments.Center);
            list.AddStatLabel("UI_Progress_Misc_PlayerMarriages", SaveData.PlayerProgress.PlayerMarried);
            list.AddStatLabel("UI_Progress_Misc_PlayerDivorces", SaveData.PlayerProgress.PlayerDivorced);
            list.AddStatLabel("UI_Progress_Misc_PlayerChildren", SaveData.PlayerProgress.PlayerChildren);

            list.AddSpace();
            // The lifetime tax total always goes through the plural years key, with the total
            // substituted.
            list.AddStatLabel("UI_Progress_Misc_TotalTax", TextManager.GetSub("UI_Progress_FairweatherTaxYears", SaveData.PlayerProgress.TotalTax.Get()));

            list.AddSpace();
            list.AddStatLabel("UI_Progress_Misc_FishCaught", SaveData.PlayerProgress.FishCaught);

            list.AddSpace();
            list.AddStatLabel("UI_Progress_Misc_CombatWins", SaveData.PlayerProgress.CombatWins);
            list.AddStatLabel("UI_Progress_Misc_CombatDeaths", SaveData.PlayerProgress.CombatDeaths);
            list.AddStatLabel("UI_Progress_Misc_CombatEscapes", SaveData.PlayerProgress.CombatEscapes);
            list.AddStatLabel("UI_Progress_Misc_DamageDealt", SaveData.PlayerProgress.DamageDealt);
        }

        /// <summary>
        /// barGlow stays null when there is no grandmaster progress, so it is checked. The vase is
        /// always created by AddRenown in the constructor, but its animation may be absent, hence
        /// the null-conditional. The flash alpha scales white, so 0 is fully transparent and 1 is
        /// opaque.
        /// </summary>
        protected override void Update()
        {
            if (barGlow != null)
                barGlow.SetColor(Color.White * BrassDisplay.FlashRepAlpha);
            vase.Sprite.Animation?.SetFrameLerp(BrassDisplay.FlashRepAlpha, vase.Sprite, smooth: false);

        }

        const string SPRITEGROUP = "UI/PlayerProgress";

        /// <summary>
        /// Both properties read GameStatePlayGame.saveData on every access, so they always reflect
        /// the current save.
        /// </summary>
        GameSaveData SaveData { get { return GameStatePlayGame.saveData; } }
        PlayerSavedData PlayerData { get { return GameStatePlayGame.saveData.PlayerData; } }

        // UI
        UISprite barGlow;
        UISprite vase;
    }
}
