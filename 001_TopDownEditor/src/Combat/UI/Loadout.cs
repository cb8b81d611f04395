/*
 * Builds and runs the loadout screen shown before combat: weapon, item, ward and meal slots, an
 * effigy panel, two pet selectors, a start button and a row of chance stamps. The constructor only
 * sets layout, and Update runs Init on the root's thirtieth frame to create every child. Init ends
 * with LoadPrevious, which fills the slots and pets from the saved loadout record. CloseLoadout
 * pushes the chosen gear, pets and buffs into the combat state, writes the selection back to that
 * same record and closes the root. All slots share one temporary removal list and the info sheet.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Inventory;

using static TopDownEditor.NewUI.Screens.PetWhistle;
using Microsoft.Xna.Framework;

namespace TopDownEditor.Combat.UI
{
    partial class Loadout : UIElementBase
    {
        /// <summary>
        /// Sprite group passed to every sprite lookup in this class, including the per-frame sprite
        /// swaps in Update.
        /// </summary>
        const string SpriteGroup = "Combat/UI/Loadout";

        LoadoutItemSlot items;
        LoadoutItemSlot weapons;
        LoadoutItemSlot wards;
        /// <summary>
        /// Stays null in Jabberwock dungeons, so every use of it goes through a null check.
        /// </summary>
        LoadoutItemSlot meal;

        UISprite effigies;
        /// <summary>
        /// Invisible selectable region over the effigy panel; while it is the root's selected
        /// element, Update swaps to highlighted sprites and shows the effigy description.
        /// </summary>
        UIElementBase effigiesSelection;
        UISprite druida;
        UISprite hyalis;
        UISprite morwenna;
        UISprite freyl;
        UISprite aurore;
        UISprite naida;


        UIElementBase start;
        /// <summary>
        /// Built once in Init: the how-to text followed by one bullet line per goddess with the
        /// player's effigy count.
        /// </summary>
        string effigyDescription;

        InfoSheets info;
        PetSelector petA;
        PetSelector petB;
        /// <summary>
        /// One instance handed to every LoadoutItemSlot created in Init.
        /// </summary>
        InventoryTempRemovalList tempRemovalList;

        /// <summary>
        /// Update attaches this to Root while the weapon slot is empty and detaches it once a
        /// weapon is set.
        /// </summary>
        Tooltip tooltipNeedWeapon;
        /// <summary>
        /// Player stats drawn inside the info sheet, visible only while the start button itself is
        /// selected.
        /// </summary>
        NPCStats stats;

        /// <summary>
        /// Creates no children; everything the screen needs is built later in Init, so fields stay
        /// null until then.
        /// </summary>
        public Loadout(UIElementBase parent, bool selectable = false) : base(parent, new Rectangle(0, 0, 0, 0), selectable)
        {
            Root.Tag = "CombatLoadout";

            Offset = new Rectangle(12, 0, 640, 360);

            HAlign = HAligns.Left;
            VAlign = VAligns.Top;
        }

        /// <summary>
        /// Called once from Update. It must create weapons, start, stats and info, because Update
        /// dereferences them without null checks from frame 30 on.
        /// </summary>
        void Init()
        {
            tempRemovalList = new InventoryTempRemovalList();

            info = new InfoSheets(this, new Rectangle(-16, 36, 132, 230), true, true) { ForCombat = true }.Align(Aligns.Top_Right) as InfoSheets;
            info.ToggleSheets.DontBounce = true;
            // Stats width is the info sheet width minus 16, so 132 becomes 116, leaving an 8-pixel
            // margin each side of the x offset.
            stats = new NPCStats(info, 8, 24, info.Offset.Width - 16, 18, TextStyleEnum.NPC_Details_Text_Dialog_Box_Text, false, null, true);
            stats.SetPlayer(true);
            stats.Visible = false;

            // A 1x1 empty anchor; the effigy panel and all slots are positioned relative to it.
            UIElementBase slots = new UIEmpty(this, new Rectangle(-136, 48, 1, 1)).Align(Aligns.Top);

            // Without Goddess_Power the locked panel sprite is used, and Update also keeps the
            // effigy sprites hidden.
            effigies = new UISprite(slots, SpriteGroup, GameStatePlayGame.player.HasSkill(SkillID.Goddess_Power) ? "panel_effigy" : "panel_effigy_locked", new Point(215, -109));
            effigies.AnimateIn(AnimationTypes.MoveDown, 1, 1, 0, false, null, null);

            effigiesSelection = new UIElementBase(effigies, new Rectangle(32, 34, 32, 38), false) { Selectable = true };

            druida = new UISprite(effigies, SpriteGroup, "effigy_druida", new Point(43, 35));
            aurore = new UISprite(effigies, SpriteGroup, "effigy_aurore", new Point(53, 42));
            hyalis = new UISprite(effigies, SpriteGroup, "effigy_hyalis", new Point(53, 54));
            naida = new UISprite(effigies, SpriteGroup, "effigy_naida", new Point(43, 61));
            morwenna = new UISprite(effigies, SpriteGroup, "effigy_morwenna", new Point(33, 54));
            freyl = new UISprite(effigies, SpriteGroup, "effigy_freyl", new Point(33, 42));

            // Each effigy sprite shows only when the inventory holds at least one matching effigy
            // item.
            druida.Visible = GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Druida_Effigy) > 0;
            freyl.Visible = GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Freyl_Effigy) > 0;
            morwenna.Visible = GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Morvenna_Effigy) > 0;
            aurore.Visible = GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Aurore_Effigy) > 0;
            hyalis.Visible = GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Hyalis_Effigy) > 0;
            naida.Visible = GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Naida_Effigy) > 0;


            wards = new LoadoutItemSlot(slots, LoadoutItemSlot.Locations.Wards, tempRemovalList, info).Align(Aligns.Top) as LoadoutItemSlot;
            items = new LoadoutItemSlot(slots, LoadoutItemSlot.Locations.Items, tempRemovalList, info).Align(Aligns.Top) as LoadoutItemSlot;
            weapons = new LoadoutItemSlot(slots, LoadoutItemSlot.Locations.Weapons, tempRemovalList, info).Align(Aligns.Top) as LoadoutItemSlot;

            // No meal slot in Jabberwock dungeons, which is why Clear, Auto, LoadPrevious and
            // CloseLoadout treat meal as optional.
            if (Combat.Instance.DungeonType != CombatDungeonType.Jabberwock)
            {
                meal = new LoadoutItemSlot(slots, LoadoutItemSlot.Locations.Meal, tempRemovalList, info).Align(Aligns.Top) as LoadoutItemSlot;
            }

            AnimateIn(AnimationTypes.Fade, 1, 1, 0, false, null, null);

            UI_ControlHint back = new UI_ControlHint(Root, UIRoot.Corners.Bottom_Left, "UI_Back", UIManagerBase.Actions.UI_Back);
            // Backing out closes this root and ends combat without applying the loadout or
            // counting a run.
            back.Activated += () =>
            {
                UIManagerBase.Instance.RequestCloseRoot();
                Combat.Instance.End();
            };

            UI_ControlHint auto = new UI_ControlHint(Root, UIRoot.Corners.Bottom_Right, "UI_Combat_AutoEquip", UIManagerBase.Actions.UI_UpDown);
            auto.Activated += Auto;

            UI_ControlHint clear = new UI_ControlHint(Root, UIRoot.Corners.Bottom_Right, "UI_Combat_ClearEquip", UIManagerBase.Actions.Map);
            clear.Activated += Clear;

            UI_ControlHint help = new UI_ControlHint(Root, UIRoot.Corners.Bottom_Left, "UI_Help", UIManagerBase.Actions.UI_ViewFile);
            help.Activated += ShowHelp;

            // Selectable 170x34 start button; the three-slice label below is drawn at the same
            // width.
            start = new UIEmpty(Root, new Rectangle(0, 76, 170, 34)) { Selectable = true }.Align(Aligns.TopMid);
            var startTS = new ThreeSlice(start, "UI/ThreeSlice", "combat", Point.Zero, start.Offset.Width, TextManager.Get("UI_Combat_Start"), 9, false, true, TextStyleEnum.UI_Start, true, false);
            var startPress = start.AddFeature(new UIFeature_Pressable(start)) as UIFeature_Pressable;
            startPress.Clicked += CloseLoadout;
            // While pressed, the label drops one pixel; any other state puts it back at 0.
            startPress.StateChanged += () =>
            {
                startTS.Offset.Y = startPress.State == UIFeature_Pressable.States.Pressed ? 1 : 0;
            };

            // Created under the start button; Update moves it between Root and no parent.
            tooltipNeedWeapon = new Tooltip(start, TextManager.Get("UI_Combat_RequireWeapon"), true);

            // Both selectors receive this list and it is filled only after both exist, so each
            // selector can reach the other through it.
            List<PetSelector> pets = new List<PetSelector>();

            // Whistle list
            petA = new PetSelector(Root, new Point(-145, 238), Combat.Instance.DungeonType != CombatDungeonType.Jabberwock, pets, info).Align(Aligns.TopMid) as PetSelector;

            // The second selector is enabled only outside Jabberwock and with the Extra_Pet skill.
            petB = new PetSelector(Root, new Point(-91, 238), Combat.Instance.DungeonType != CombatDungeonType.Jabberwock && GameStatePlayGame.player.HasSkill(SkillID.Extra_Pet), pets, info).Align(Aligns.TopMid) as PetSelector;

            pets.Add(petA);
            pets.Add(petB);

            // Warning
            if (!GameStatePlayGame.player.HasSkill(SkillID.Parry))
            {
                // Without Parry, a warning popup opens on its own root: Enter closes only that
                // popup, Leave closes every root and ends combat.
                UIRoot warning = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.Message);

                new PopUpBoxPrefab(warning, "UI_Combat_Warning", "UI_Enter", () =>
                {
                    Manager.RequestCloseRoot();
                },
                "UI_Leave", () =>
                {
                    Manager.RequestCloseAllRoots();
                    Combat.Instance.End();
                }, UIRoot.ClickOutsideActions.ExternalFlash, true, UINineSlice.Types.Message_Generic);
            }

            // Stamps
            UIElementBase stamps = new ThreeSlice(Root, "UI/ThreeSlice", "combat_chances", new Point(0, 16), 160).Align(Aligns.TopMid);
            // The label uses the dungeon enum's name, giving text such as "Midwood Chances".
            new UILabel(stamps, String.Format("{0} Chances", Combat.Instance.DungeonType), new Point(0, 2), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Writes, TextStyleEnum.UI_Deciding_Player, false, null, true).Align(Aligns.TopMid);

            // Simplewood shows 5 stamps, Midwood 3, any other dungeon type 1.
            int stampsTotal = Combat.Instance.DungeonType == CombatDungeonType.Simplewood ? 5 : Combat.Instance.DungeonType == CombatDungeonType.Midwood ? 3 : 1;
            // Any dungeon type other than Simplewood or Midwood reads the toughwood counter.
            int stampsUsed = Combat.Instance.DungeonType == CombatDungeonType.Simplewood ? GameStatePlayGame.saveData.PlayerData.tax.simplewoodChances : Combat.Instance.DungeonType == CombatDungeonType.Midwood ? GameStatePlayGame.saveData.PlayerData.tax.midwoodChances : GameStatePlayGame.saveData.PlayerData.tax.toughwoodChances;

            for (int i = 0; i < stampsTotal; i++)
            {
                // Centres the row: with 5 stamps the x offsets are -48, -24, 0, 24, 48. Stamps
                // with index below stampsUsed use the filled sprite, so 2 used fills the first
                // two.
                new UISprite(stamps, SpriteGroup, i < stampsUsed ? "stamp_mini" : "stamp_base_mini", new Point((stampsTotal - 1) * -12 + i * 24, 20)).Align(Aligns.TopMid);
            }

            effigyDescription = TextManager.Get("UI_Combat_EffigiesHowTo");

            // Goddesses are listed in the order Druida, Freyl, Naida, Morvenna, Hyalis, Aurore; i
            // == 0 keeps the Druida defaults.
            for(int i = 0; i < 6; i++)
            {
                Goddess gen = Goddess.Druida;
                ItemLookup item = ItemLookup.Druida_Effigy;

                if(i == 1)
                {
                    gen = Goddess.Freyl;
                    item = ItemLookup.Freyl_Effigy;

                }
                if (i == 2)
                {
                    gen = Goddess.Naida;
                    item = ItemLookup.Naida_Effigy;
                }

                if (i == 3)
                {
                    gen = Goddess.Morvenna;
                    item = ItemLookup.Morvenna_Effigy;    
                }

                if (i == 4)
                {
                    gen = Goddess.Hyalis;
                    item = ItemLookup.Hyalis_Effigy;    
                }

                if (i == 5)
                {
                    gen = Goddess.Aurore;
                    item = ItemLookup.Aurore_Effigy;    
                }

                // The text key comes from the enum name, for example Goddess.Freyl gives
                // "Goddess_Freyl".
                effigyDescription += "\n" + "•" + TextManager.Get(String.Format("Goddess_{0}", gen)) + " " + StringCache.GetX(GameStatePlayGame.player.Inventory.GetItemIDCount(item));
            }

            // Must run last, after the slots and both pet selectors exist.
            LoadPrevious();
        }

        void ShowHelp()
        {
            PopUpBoxPrefab.PopUpScrollingText(TextManager.Get("UI_Combat_Loadout_Help"), null, null, UIRoot.ClickOutsideActions.FlashScroll, 320, 256);
        }

        /// <summary>
        /// The equality check runs Init on exactly one frame; blocks that touch Init's fields use
        /// &gt;= 30 so they never run before it.
        /// </summary>
        protected override void Update()
        {
            if (Root.Frames == 30)
            {
                Init();
            }

            if(Root.Frames >= 30)
            {
                // Start is enabled as soon as the weapon slot holds anything; otherwise it is
                // shown disabled. The parent checks keep the tooltip from being re-parented every
                // frame.
                if (weapons.HasAtLeastOneItem())
                {
                    start.Disabled = UIElementBase.DisabledValues.Enabled;

                    if(tooltipNeedWeapon?.Parent != null)
                    {
                        tooltipNeedWeapon.SetParent(null, false);
                    }

                }
                else
                {
                    start.Disabled = UIElementBase.DisabledValues.Displayed;

                    if (tooltipNeedWeapon?.Parent == null)
                    {
                        tooltipNeedWeapon.SetParent(Root, false);
                    }
                }
            }

            if(GameStatePlayGame.player.HasSkill(SkillID.Goddess_Power))
            {
                bool isSelected = Root.SelectedElement == effigiesSelection;
                // Null-conditionals are needed because this block also runs before Init, when the
                // sprites do not exist yet.
                effigies?.SetSprite(SpriteGroup, isSelected ? "panel_effigy_highlight" : "panel_effigy");

                druida?.SetSprite(SpriteGroup, isSelected ? "effigy_druida_selected" : "effigy_druida");
                freyl?.SetSprite(SpriteGroup, isSelected ? "effigy_freyl_selected" : "effigy_freyl");
                morwenna?.SetSprite(SpriteGroup, isSelected ? "effigy_morwenna_selected" : "effigy_morwenna");
                aurore?.SetSprite(SpriteGroup, isSelected ? "effigy_aurore_selected" : "effigy_aurore");
                hyalis?.SetSprite(SpriteGroup, isSelected ? "effigy_hyalis_selected" : "effigy_hyalis");
                naida?.SetSprite(SpriteGroup, isSelected ? "effigy_naida_selected" : "effigy_naida");

                if (isSelected)
                {
                    // Overwrites the info sheet each frame while the panel is selected.
                    info?.Set(TextManager.Get("UI_Combat_Effigies"), effigyDescription);
                }
            }
            else
            {
                // All six effigy sprites are created together, so checking druida covers the rest.
                if(druida != null)
                {
                    druida.Visible = false;
                    freyl.Visible = false;
                    morwenna.Visible = false;
                    aurore.Visible = false;
                    hyalis.Visible = false;
                    naida.Visible = false;
                }
            }

            if(Root.Frames >= 30)
            {
                // Hidden every frame and re-shown only while start is selected; the info header
                // then shows the player's name with an empty body.
                stats.Visible = false;

                if (start.IsSelfSelected)
                {
                    info.Set(GameStatePlayGame.player.Name, "");
                    stats.Visible = true;
                }
            }
        }

        /// <summary>
        /// Empties every slot; meal is skipped when absent.
        /// </summary>
        void Clear()
        {
            weapons.Clear();
            items.Clear();
            wards.Clear();
            meal?.Clear();
        }

        /// <summary>
        /// Clears first so auto-fill starts from empty slots; only the weapons call passes true,
        /// and only in Jabberwock dungeons.
        /// </summary>
        void Auto()
        {
            weapons.Clear();
            items.Clear();
            wards.Clear();
            meal?.Clear();

            weapons.AutoSet(Combat.Instance.DungeonType == CombatDungeonType.Jabberwock);
            items.AutoSet(false);
            wards.AutoSet(false);
            meal?.AutoSet(false);
        }

        /// <summary>
        /// Restores slots from the saved pairs. A pet is restored only when its saved id is
        /// positive, matches a permanent sim's UniqueID, and that sim is a living ScriptSim_Animal;
        /// a saved -1 matches nothing.
        /// </summary>
        void LoadPrevious()
        {
            LoadoutSaveData data = GameStatePlayGame.saveData.PlayerData.CombatLoadout;

            weapons.Load(data.weapons);
            items.Load(data.items);
            wards.Load(data.wards);
            meal?.Load(data.meal);

            foreach (ScriptSimBase sim in SimManager.PermanentSims)
            {
                if (data.pets[0] > 0 && sim.UniqueID == data.pets[0] && sim as ScriptSim_Animal != null && !sim.IsDead())
                {
                    petA.Set(sim, TextManager.Get(UIPetWhistle.TitleKey(sim as ScriptSim_Animal), null), TextManager.Get(UIPetWhistle.DescriptionKey(sim as ScriptSim_Animal), null));
                }

                if (data.pets[1] > 0 && sim.UniqueID == data.pets[1] && sim as ScriptSim_Animal != null && !sim.IsDead())
                {
                    petB.Set(sim, TextManager.Get(UIPetWhistle.TitleKey(sim as ScriptSim_Animal), null), TextManager.Get(UIPetWhistle.DescriptionKey(sim as ScriptSim_Animal), null));
                }
            }
        }

        /// <summary>
        /// Applies the loadout to combat, saves it, then closes the screen. Weapon boxes that are
        /// empty pass null to the weapon toggle.
        /// </summary>
        void CloseLoadout()
        {
            // Set Weapons
            GameStatePlayGame.combat.UI.WeaponToggle.SetItems(weapons.ItemBoxes[0].HasItem ? weapons.ItemBoxes[0].PickupableFromInventory() : null, weapons.ItemBoxes[1].HasItem ? weapons.ItemBoxes[1].PickupableFromInventory() : null);

            // Set Ward/Charm
            GameStatePlayGame.combat.Player.Ward = wards.ItemBoxes[0].PickupableFromInventory();
            // Ward comes from the first ward box and Charm from the second.
            GameStatePlayGame.combat.Player.Charm = wards.ItemBoxes[1].PickupableFromInventory();

            // Set Meal
            GameStatePlayGame.combat.Player.PackLunch = meal == null ? null : meal.ItemBoxes[0].PickupableFromInventory();

            // Reset bow
            GameStatePlayGame.combat.Player.SetBow();

            // Set Items
            GameStatePlayGame.combat.Player.SetItems(items.PickupableObjects());

            // Set Pets
            if (petA.Animal != null)
            {
                // Each chosen animal is added to combat; an empty selector adds nothing.
                GameStatePlayGame.combat.AddPet(petA.Animal);
            }

            if (petB.Animal != null)
            {
                GameStatePlayGame.combat.AddPet(petB.Animal);
            }

            // Apply Permanent Buffs
            if (GameStatePlayGame.combat.Player.Ward != null)
            {
                // Buffs read back from Player.Ward and Player.Charm, so they must be assigned
                // above first.
                CombatBuffManager.ApplyWardCharm(GameStatePlayGame.combat.Player.Ward);
            }

            if (GameStatePlayGame.combat.Player.Charm != null)
            {
                CombatBuffManager.ApplyWardCharm(GameStatePlayGame.combat.Player.Charm);
            }

            // Goddess and trait effects are applied after the ward and charm buffs.
            CombatBuffManager.ApplyGoddessEffects();
            CombatBuffManager.ApplyTraitEffects();

            Combat.Instance.StopMusic();

            // Save loadout
            LoadoutSaveData curData = GameStatePlayGame.saveData.PlayerData.CombatLoadout;

            // An empty selector is saved as -1, which LoadPrevious skips because of its
            // positive-id check.
            curData.pets[0] = petA.Animal == null ? -1 : petA.Animal.UniqueID;
            curData.pets[1] = petB.Animal == null ? -1 : petB.Animal.UniqueID;

            // Each box is stored as an int pair, filling arrays sized 2 for weapons and wards, 1
            // for meal and 10 for items.
            curData.weapons[0] = weapons.ItemBoxes[0].ItemToTuple;
            curData.weapons[1] = weapons.ItemBoxes[1].ItemToTuple;

            curData.wards[0] = wards.ItemBoxes[0].ItemToTuple;
            curData.wards[1] = wards.ItemBoxes[1].ItemToTuple;

            if(meal != null)
            {
                // In Jabberwock runs the saved meal entry is left unchanged, so it is still there
                // for the next loadout that has a meal slot.
                curData.meal[0] = meal.ItemBoxes[0].ItemToTuple;
            }

            // The saved items array has 10 entries, so this relies on the items slot having at
            // most ten boxes.
            for(int i = 0; i < items.ItemBoxes.Count; i++)
            {
                curData.items[i] = items.ItemBoxes[i].ItemToTuple;
            }

            // Clean up
            Manager.RequestCloseRoot();

            // Counted only on this path; backing out of the loadout does not add a run.
            GameStatePlayGame.saveData.PlayerProgress.CombatRuns++;
        }
    }
}
