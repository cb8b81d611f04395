/*
 * Runs a smithing minigame as a UI element that walks through a fixed sequence of stages, each
 * built on a fresh UI root by SetState. Open creates it on a new root tied to the blacksmith shop
 * of the current map, and the constructor starts at Selection. Each stage screen drives the
 * sequence by calling Progress, and the Selection screen calls SetOre to load per-attempt values
 * from the ore tables before the HUD begins. While open, Update fades the world tint toward red,
 * ramps the ambience volume and shows the hang-on hint. On closing, ReadyToCloseB fades the tint
 * back before the root may close.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Blacksmith
{
    class Blacksmith : UIElementBase
    {
        /// <summary>
        /// The numeric order matters: SetState shows the HUD for every state after Selection, which
        /// is the zero value.
        /// </summary>
        public enum States
        {
            Selection,
            Mould,
            Heat,
            Hammer,
            Cool,
            Grind,
            Result,
            WaitToRestart,
        }
        Blacksmith.States state;

        /// <summary>
        /// SetOre resets Misses to zero for each attempt, and SubtractLife counts up toward this
        /// limit.
        /// </summary>
        public const int MAX_MISSES = 3;
        public int Misses { get; private set; }

        /// <summary>
        /// Maps an ore id to its palette index, for example Iron_Ore to 4; any id that is not one
        /// of the eight tabled ores gives 0.
        /// </summary>
        public static int PaletteSwapIdForOre(int oreId)
        {
            if (Palettes.ContainsKey((ItemLookup)oreId))
                return Palettes[(ItemLookup)oreId];

            return 0;
        }

        /// <summary>
        /// Finds the recipe that produces the item and returns the palette of its first ingredient
        /// that is a tabled ore; it returns 0 when there is no recipe or no ingredient is an ore.
        /// </summary>
        public static int PaletteSwapIdForCompleteItem(int completeItemId)
        {
            CraftableRecipe result = RecipeManager.FindRecipeResult(completeItemId);
            if (result != null)
                foreach (int i in result.itemsToCombo)
                {
                    if (Palettes.ContainsKey((ItemLookup)i))
                        return Palettes[(ItemLookup)i];
                }

            return 0;
        }

        SoundManager.TrackedSound ambience;

        /// <summary>
        /// This is the blend factor from 0 to 1 between white and IndianRed for the world tint,
        /// raised and lowered in Update and ReadyToCloseB.
        /// </summary>
        float tintWorld;
        public Shop Shop;

        public float HeatAlpha;

        float durability;
        /// <summary>
        /// Clamped to 0..100 on every write, so setting 130 stores 100 and setting -5 stores 0.
        /// </summary>
        public float Durability
        {
            get => durability;
            set => durability = MathHelper.Clamp(value, 0, 100);
        }
        private float flexibility;
        float sharpness;
        public float Sharpness
        {
            get => sharpness;
            set => sharpness = MathHelper.Clamp(value, 0, 100);
        }
        /// <summary>
        /// Read-only from outside; only SetOre sets it, from the Flexibilities table.
        /// </summary>
        public float Flexibility
        {
            get => flexibility;
        }

        /// <summary>
        /// Needs Ore to be set and to be a key in Palettes, because the dictionary indexer throws
        /// otherwise. PaletteSwapIdForOre falls back to 0 instead.
        /// </summary>
        public int Palette
        {
            get
            {
                return Palettes[(ItemLookup)Ore.UniqueID];
            }
        }

        public PickupableObject Ore;

        public PickupableObject Mould;
        public bool Fae;

        public bool CanSharpen;

        /// <summary>
        /// Reports held input. A held left mouse counts only when the cursor is over no control
        /// hint in the root and not over hangOn, so clicking a hint does not also drive the stage.
        /// Otherwise the accept binding or either trigger held still counts.
        /// </summary>
        public bool Pressed(UIRoot root)
        {
            if (!root.IsCurrentRootOrOverlay)
                return false;

            if (BaseGame.mouseInput.mouseLeftPressed)
            {
                bool go = true;
                foreach (UIElementBase e in root.AllElements)
                    if (e is UIControlHintBase c && c.MouseOver())
                        go = false;

                if (hangOn.MouseOver())
                    go = false;

                if (go)
                    return true;
            }
            return GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].IsDown() || BaseGame.IsButtonDown(Buttons.RightTrigger) || BaseGame.IsButtonDown(Buttons.LeftTrigger);
        }
        /// <summary>
        /// Same as Pressed, but only the left trigger counts on the gamepad.
        /// </summary>
        public bool PressedLeft(UIRoot root)
        {
            if (!root.IsCurrentRootOrOverlay)
                return false;

            if (BaseGame.mouseInput.mouseLeftPressed)
            {
                bool go = true;
                foreach (UIElementBase e in root.AllElements)
                    if (e is UIControlHintBase c && c.MouseOver())
                        go = false;

                if (hangOn.MouseOver())
                    go = false;

                if (go)
                    return true;
            }

            return GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].IsDown() || BaseGame.IsButtonDown(Buttons.LeftTrigger);
        }
        /// <summary>
        /// Right-hand version: it uses the held right mouse with the same hint exclusion, then the
        /// alt binding or the right trigger.
        /// </summary>
        public bool PressedRight(UIRoot root)
        {
            if (!root.IsCurrentRootOrOverlay)
                return false;

            if (BaseGame.mouseInput.mouseRightPressed)
            {
                bool go = true;
                foreach (UIElementBase e in root.AllElements)
                    if (e is UIControlHintBase c && c.MouseOver())
                        go = false;

                if (hangOn.MouseOver())
                    go = false;

                if (go)
                    return true;
            }
            return GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ALT].IsDown() || BaseGame.IsButtonDown(Buttons.RightTrigger);
        }

        /// <summary>
        /// Edge-triggered version of Pressed: it is true only on the frame the click or key goes
        /// down, and it also accepts gamepad A.
        /// </summary>
        public bool JustPressed(UIRoot root)
        {
            if (!root.IsCurrentRootOrOverlay)
                return false;

            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                bool go = true;
                foreach (UIElementBase e in root.AllElements)
                    if (e is UIControlHintBase c && c.MouseOver())
                        go = false;

                if (hangOn.MouseOver())
                    go = false;

                if (go)
                    return true;
            }
            return GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].IsJustDown() || BaseGame.IsButtonJustDown(Buttons.A) || BaseGame.IsButtonJustDown(Buttons.RightTrigger) || BaseGame.IsButtonJustDown(Buttons.LeftTrigger);
        }

        /// <summary>
        /// The constructor attaches the instance to the new root, so no reference is kept here.
        /// Time is left running while the screen is open.
        /// </summary>
        public static void Open()
        {
            Blacksmith blacksmith = new Blacksmith(
                UIManagerBase.Instance.AddNewRoot(false, true),
                 GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Blacksmith, GameStatePlayGame.GetCurrentMapID())
                );
            blacksmith.Root.IsPausingTime = false;
        }

        #region Values
        /// <summary>
        /// All four tables are keyed by the same eight ores. SetOre indexes Flexibilities directly,
        /// so an ore missing here throws.
        /// </summary>
        static readonly Dictionary<ItemLookup, float> Flexibilities = new Dictionary<ItemLookup, float>()
        {
            {ItemLookup.Tin_Ore, 70 },
            {ItemLookup.Zinc_Ore, 65 },
            {ItemLookup.Copper_Ore, 60 },
            {ItemLookup.Iron_Ore, 55 },
            {ItemLookup.Luminium_Ore, 60 },
            {ItemLookup.Shadderwryth_Ore, 50 },
            {ItemLookup.Abysstone_Ore, 40 },
            {ItemLookup.Hyalite_Ore, 30 },
        };
        static readonly Dictionary<ItemLookup, int> Palettes = new Dictionary<ItemLookup, int>()
        {
            {ItemLookup.Tin_Ore, 1 },
            {ItemLookup.Zinc_Ore, 2 },
            {ItemLookup.Copper_Ore, 3 },
            {ItemLookup.Iron_Ore, 4 },
            {ItemLookup.Luminium_Ore, 5 },
            {ItemLookup.Shadderwryth_Ore, 6 },
            {ItemLookup.Abysstone_Ore, 7 },
            {ItemLookup.Hyalite_Ore, 8 },
        };

        public static readonly Dictionary<ItemLookup, float> Durabilities = new Dictionary<ItemLookup, float>()
        {
            { ItemLookup.Tin_Ore,20 },
            { ItemLookup.Zinc_Ore,25 },
            { ItemLookup.Copper_Ore,30 },
            { ItemLookup.Iron_Ore,35 },
            { ItemLookup.Luminium_Ore,30 },
            { ItemLookup.Shadderwryth_Ore,40 },
            { ItemLookup.Abysstone_Ore,45 },
            { ItemLookup.Hyalite_Ore,50 },
        };

        /// <summary>
        /// SetOre sets the Fae flag when the chosen ore is in this list.
        /// </summary>
        static readonly List<ItemLookup> FaeOre = new List<ItemLookup>()
        {
            ItemLookup.Luminium_Ore,
            ItemLookup.Shadderwryth_Ore,
            ItemLookup.Abysstone_Ore,
            ItemLookup.Hyalite_Ore,
        };
        #endregion

        UI_ControlHint hangOn;
        HUD hud;
        private Blacksmith(UIElementBase root, Shop shop) : base(root)
        {
            Shop = shop;
            hangOn = new UI_ControlHint(Root, UIRoot.Corners.TopRight, "UI_Blacksmith_HangOn", UIManagerBase.Actions.UI_USE_LEFT);
            // Pings the waiting customers, then hides the hint for 600 Update calls, because
            // Update counts this down by 1 and shows the hint only at 0.
            hangOn.Activated += () => {
                Shop.PingCustomersToHangOn();
                hangonCooldown = 600;
            };
            new UILabel(hangOn, TextManager.Get("UI_Blacksmith_CustomerWaiting"), new Point(0, -16), UILabel.TextHAlignments.Left);

            // The HUD ignores the parent position and stays white, so the red world tint does not
            // colour it.
            hud = new HUD(root, this);
            hud.IgnoreParentPosition = true;
            hud.LockColorToWhite = true;

            SetState(States.Selection);


            ambience = SoundManager.PlayTracked("Blacksmith_Ambience", null, 0, 0, true);
            // Stops the looping ambience and restores the untinted world once the root has fully
            // closed.
            Root.AfterClose += () =>
            {
                ambience.Instance.Stop();
                Renderer.Instance.TintWorld = Color.White;
            };
        }

        public int LastCraftedMouldType;


        int hangonCooldown = 0;

        protected override CloseStates ReadyToCloseB()
        {
            // Each call lowers the tint by 0.1, so from full tint 1 it takes 10 calls before the
            // root reports ReadyToClose.
            tintWorld = System.Math.Max(0, tintWorld -= 0.1f);
            Renderer.Instance.TintWorld = Color.Lerp(Color.White, Color.IndianRed, tintWorld);

            return tintWorld > 0 ? CloseStates.NotReady : CloseStates.ReadyToClose;
        }

        /// <summary>
        /// Starts a new attempt by resetting misses, durability and sharpness and by taking
        /// flexibility from the ore table. The ore must be one of the tabled ores. The three listed
        /// moulds set CanSharpen, which adds the Grind stage after Cool.
        /// </summary>
        public void SetOre(PickupableObject ore, PickupableObject mould)
        {
            Misses = 0;
            Ore = ore;
            Mould = mould;
            Fae = FaeOre.Contains((ItemLookup)ore.UniqueID);

            Durability = 0;
            Sharpness = 0;
            flexibility = Flexibilities[(ItemLookup)ore.UniqueID];

            CanSharpen = Mould.UniqueID == (int)ItemLookup.Advanced_Tool_Mould || Mould.UniqueID == (int)ItemLookup.Vorpal_Sword_Mould || Mould.UniqueID == (int)ItemLookup.Imperial_Weapon_Mould;

            hud.Begin();
        }

        /// <summary>
        /// Returns true only on the call that brings Misses to exactly MAX_MISSES, which is the
        /// third miss.
        /// </summary>
        public bool SubtractLife()
        {
            Misses++;
            return Misses == MAX_MISSES;
        }

        /// <summary>
        /// Opens a stage on its own new root, which does not pause time, with the stage screen
        /// built as its child.
        /// </summary>
        public void SetState(States state)
        {
            UIRoot root = new UIRoot(game);
            root.IsPausingTime = false;

            this.state = state;
            switch (state)
            {
                case States.Selection:
                    new ItemSelection(root, this);
                    break;
                case States.Hammer:
                    new Hammer(root, this);
                    break;
                case States.Mould:
                    new Mould(root, this);
                    break;
                case States.Cool:
                    new CoolOrHeat(root, this, CoolOrHeat.Modes.Cool);
                    break;
                case States.Heat:
                    new CoolOrHeat(root, this, CoolOrHeat.Modes.Heat);
                    break;
                case States.Grind:
                    new Grind(root, this);
                    break;
                case States.Result:
                    new Finish(root, this);
                    break;

            }

            // The hang-on hint moves into each new stage root except Result, where it stays on the
            // previous root.
            if (state != States.Result)
                hangOn.SetParent(root, false);

            hud.Visible = state > 0;

            // Until the tutorial is completed, the stage's help popup comes first and the stage
            // root is added only when that popup closes.
            if (!GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
            {
                PopUpBoxPrefab pop = DisplayHelp();
                pop.Root.OnClose += () =>
                {
                    Manager.AddRoot(root);
                };
            }
            else
                Manager.AddRoot(root);
        }
        /// <summary>
        /// Runs once per update. The tint rises by 0.03 per call, reaching 1 after about 34 calls,
        /// and falls by 0.05 during the corner-closing animation. The ambience volume rises by 0.01
        /// per call up to 0.6.
        /// </summary>
        protected override void Update()
        {
            ambience.Volume = Math.Min(0.6f, ambience.Volume + 0.01f);

            if (Root.Animation == Animations.ClosingCornerUpRight)
                tintWorld = System.Math.Max(0, tintWorld - 0.05f);
            else
                tintWorld = System.Math.Min(1, tintWorld + 0.03f);

            Renderer.Instance.TintWorld = Color.Lerp(Color.White, Color.IndianRed, tintWorld);

            hangonCooldown = Math.Max(0, hangonCooldown - 1);

            // The hint shows only after its cooldown, when the player owns this shop and a
            // customer is waiting.
            if (hangonCooldown == 0 && GameStatePlayGame.player.DoesPlayerOwnShop(Shop.HomeID) && Shop.HasCustomerWaiting())
                hangOn.Visible = true;
            else
                hangOn.Visible = false;
        }

        /// <summary>
        /// The Selection, Mould and Result stages call RequestCloseRoot before opening the next
        /// stage. Heat, Hammer, Cool and Grind open the next stage without that call. Cool leads to
        /// Grind only when CanSharpen is set.
        /// </summary>
        public void Progress()
        {
            switch (state)
            {
                case States.Selection:
                    Manager.RequestCloseRoot();
                    SetState(States.Mould);
                    break;
                case States.Mould:
                    Manager.RequestCloseRoot();
                    SetState(States.Heat);
                    break;
                case States.Heat:
                    SetState(States.Hammer);
                    break;
                case States.Hammer:
                    SetState(States.Cool);
                    break;
                case States.Cool:
                    if (CanSharpen)
                        SetState(States.Grind);
                    else
                        SetState(States.Result);
                    break;
                case States.Grind:
                    SetState(States.Result);
                    break;
                case States.Result:
                    // Finishing once marks the tutorial done, so the Selection stage that follows
                    // and all later stages skip the help popups. It also turns on the apprentice
                    // fee in ItemSelection for shops the player does not own.
                    GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted = true;
                    Manager.RequestCloseRoot();
                    SetState(States.Selection);
                    break;
            }
        }
        /// <summary>
        /// Picks the help text key from the current state. Selection, and any state not listed,
        /// uses the selection text.
        /// </summary>
        public PopUpBoxPrefab DisplayHelp()
        {
            string text = "BlacksmithApprenticeTutorialSelection";
            switch (state)
            {
                case States.Cool: text = "BlacksmithApprenticeTutorialCool"; break;
                case States.Grind: text = "BlacksmithApprenticeTutorialGrind"; break;
                case States.Hammer: text = "BlacksmithApprenticeTutorialHammer"; break;
                case States.Heat: text = "BlacksmithApprenticeTutorialHeat"; break;
                case States.Mould: text = "BlacksmithApprenticeTutorialBellows"; break;
                case States.Result: text = "BlacksmithApprenticeTutorialEnd"; break;
            }
            return PopUpBoxPrefab.PopUpScrollingText(TextManager.Get(text));
        }
    }
}
