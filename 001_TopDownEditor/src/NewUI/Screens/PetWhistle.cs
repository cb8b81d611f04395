/*
 * Opens a pet list screen in one of three modes, chosen by which optional argument Open receives:
 * a pet stall (pick a pet to sell), a pet selector (pick a combat pet, with an info sheet and a
 * "select none" option), or neither (whistle a pet to follow or send it home). Open builds a new
 * UI root and adds one UIPetWhistle row for each qualifying owned animal. Each row binds its own
 * click to the handler for the mode. The main action hint forwards to whichever row is selected
 * through ClickSelected. UIWhistleSprite follows the cursor and changes colour with the selected
 * animal. After the list is built, any queued pet-death notices are shown once and then cleared.
 */
using System.Collections.Generic;
using System.Text;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Newtonsoft.Json.Linq;
using TopDownEditor.Combat.UI;
using TopDownEditor.NewUI.Inventory;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor.NewUI.Screens
{
    static class PetWhistle
    {
        /// <summary>
        /// Passing neither argument gives whistle mode. If both are passed, the rows act as the
        /// combat selector, while the cancel and main hint texts follow the stall wording.
        /// </summary>
        public static void Open(InteractableObject forPetStall = null, PetSelector forPetSelector = null)
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot();
            root.ClickOutsideAction = UIRoot.ClickOutsideActions.CloseAfter;
            InfoSheets info = null;
            // X offset for the list container. It is set to -82 in selector mode so the list moves
            // left of centre beside the info sheet, and stays 0 otherwise.
            int shift = 0;

            UI_ControlHint cancel = new UI_ControlHint(root, UIRoot.Corners.TopLeft, forPetStall == null ? "UI_Close" : "UI_Cancel", UIManagerBase.Actions.Cancel);
            cancel.Activated += root.Manager.RequestCloseRoot;

            if (forPetSelector != null)
            {
                UI_ControlHint clearForCombat = new UI_ControlHint(root, UIRoot.Corners.TopLeft, "UI_Whistle_SelectNone", UIManagerBase.Actions.Business);
                clearForCombat.Activated += () =>
                {
                    ClearForCombat(forPetSelector);
                };

                // info stays null outside selector mode. Rows guard against that in Update, and
                // rows are only disabled in this mode, so the unguarded use in DisabledUpdate
                // always has a sheet.
                info = new InfoSheets(root, new Rectangle(174, 26, 160, 212), false, true).Align(UIElementBase.Aligns.Center) as InfoSheets;
                shift = -82;
            }

            UI_ControlHint mainAction = new UI_ControlHint(root, UIRoot.Corners.TopLeft, forPetStall != null ? "UI_Whistle_Sell" : "UI_Whistle_Select", UIManagerBase.Actions.Interact);
            mainAction.Activated += () =>
            {
                ClickSelected(root);
            };

            // A single whistle sprite is shared by every row, so a summon or send-home can shake
            // it.
            UIWhistleSprite whistle = new UIWhistleSprite(root, forPetStall, forPetSelector);

            UIEmpty container = new UIEmpty(root, new Rectangle(shift, 0, 360, 317));
            container.Align(UIElementBase.Aligns.Center);
            UINineSlice nineSlice = new UINineSlice(container, UINineSlice.Types.Inventory, new Rectangle(5, 0, container.Offset.Width - 10, container.Offset.Height), UINineSlice.Modes.BlockSelect);
            ThreeSlice top = new ThreeSlice(container, "UI/ThreeSlice", "bag_top", Point.Zero, container.Offset.Width, null, 0, false, true, TextStyleEnum.HUD);
            UIElementBase bottom = new ThreeSlice(container, "UI/ThreeSlice", "bag_bottom", Point.Zero, container.Offset.Width - 6, null, 0, false, true, TextStyleEnum.HUD).Align(UIElementBase.Aligns.BottomCenter);

            // The box starts 58 px down, below the top three-slice. Its 230 px height fits exactly
            // five 46 px rows (5 × 46 = 230) before scrolling is needed.
            UIScrollableBox scrollableBox = new UIScrollableBox(container, new Rectangle(0, 58, container.Offset.Width - 12, 230));

            int y = 0;
            // A sim is listed only if both of its association values are 0 and it is alive.
            foreach (ScriptSimBase sim in SimManager.PermanentSims)
            {
                if (sim.AssociatedHome == 0 && sim.AssociatedLevel == 0 && !sim.Dead)
                {
                    // The sim must also be an owned animal that is not already for sale and is not
                    // a chicken. A pet currently placed on a stall therefore never appears here.
                    if (sim is ScriptSim_Animal animal && !animal.ForSale && animal.animalType != AnimalType.Chicken && GameStatePlayGame.saveData.PlayerData.HasAnimalID(animal.UniqueID))
                    {
                        UIPetWhistle pet = new UIPetWhistle(scrollableBox, y, sim.UniqueID, forPetStall, forPetSelector, mainAction, whistle, info);
                        // Rows stack at a 46 px pitch matching the row height, so the third row
                        // sits at y = 92.
                        y += 46;

                        if (forPetSelector != null)
                        {
                            // The age check applies only when picking a combat pet. A disabled row
                            // can still be selected; it then runs DisabledUpdate, which explains
                            // why it cannot be chosen.
                            if ((sim as ScriptSim_Animal).IsOldOrYoung())
                            {
                                pet.Disabled = UIElementBase.DisabledValues.Disabled;
                            }
                        }
                    }
                }
            }

            // Runs on every Open, so death notices pop up on top of the freshly built list.
            DisplayDeceased();
        }

        private static void DisplayDeceased()
        {
            List<string> l = GameStatePlayGame.saveData.UIData.DeceasedPets;

            // A null list gives null from ?.Count, and null > 0 is false, so nothing is shown.
            if (l?.Count > 0)
            {
                if (l.Count == 1)
                {
                    // With exactly one death, the pet's name is passed as the popup's extra
                    // argument.
                    PopUpBoxPrefab.PopUpSimpleText("UI_PetDeath", null, null, 0, UIRoot.ClickOutsideActions.Close, 180, l[0], null, true);
                }
                else if (l.Count > 1)
                {
                    // With several deaths, a header line is followed by one name per line in a
                    // scrolling popup.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(TextManager.Get("UI_PetDeathMultiple"));
                    foreach (string s in l)
                    {
                        sb.AppendLine(s);
                    }
                    PopUpBoxPrefab.PopUpScrollingText(sb.ToString(), "UI_OK", null, UIRoot.ClickOutsideActions.CloseAfter, 320, 256);
                }

                // Clearing the list after display means each death is reported only once.
                GameStatePlayGame.saveData.UIData.DeceasedPets.Clear();
            }
        }

        /// <summary>
        /// Handles the main action hint. It does nothing unless the selected element is a pet row;
        /// otherwise it fires that row's click, so the row's mode-specific handler runs exactly as
        /// for a direct click.
        /// </summary>
        private static void ClickSelected(UIRoot root)
        {
            if (root.SelectedElement is UIPetWhistle p)
            {
                p.Pressable.InvokeClicked();
            }
        }

        /// <summary>
        /// Hands the selector no sim and empty texts, then closes the whole screen.
        /// </summary>
        private static void ClearForCombat(PetSelector petSelector)
        {
            petSelector.Set(null, "", "");
            UIManagerBase.Instance.RequestCloseRoot();
        }

        /// <summary>
        /// One pet row. It shows the portrait, name, location or action prompt, home and follow
        /// icons, and a hungry marker. Its click handler is fixed at construction from the mode.
        /// </summary>
        internal class UIPetWhistle : UIElementBase
        {
            /// <summary>
            /// Selection easing value, moving toward 1 while this row is selected and toward 0
            /// otherwise.
            /// </summary>
            private float lerp;
            private UIElementBase main;
            private UIElementBase hungryExclamation;
            private UISprite iconHome;
            private UISim iconFollow;
            private UILabel locationLabel;

            private UIWhistleSprite whistle;

            private InteractableObject petStall;
            private PetSelector petSelector;

            private InfoSheets infoSheets;
            private UI_ControlHint mainAction;

            private string titleKey;
            private string descKey;

            public UIFeature_Pressable Pressable { get; private set; }
            public ScriptSimBase Sim { get; private set; }

            public UIPetWhistle(UIElementBase parent, int y, int simId, InteractableObject forPetStall, PetSelector forPetSelector, UI_ControlHint mainAction, UIWhistleSprite whistle, InfoSheets info)
                : base(parent, new Rectangle(0, y, 315, 46), true)
            {
                // The row's own pressable. ClickSelected also triggers it through InvokeClicked.
                Pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Interact)) as UIFeature_Pressable;

                main = new UIEmpty(this, new Rectangle(14, 0, 280, 46));
                new UISprite(main, "UI/Whistle", "tag", new Point(0, 1));

                this.mainAction = mainAction;
                petStall = forPetStall;
                petSelector = forPetSelector;
                this.whistle = whistle;
                infoSheets = info;

                // Logic depending on opening mode
                if (petSelector != null)
                {
                    Pressable.Clicked += SelectForCombat;
                }
                else if (petStall != null)
                {
                    Pressable.Clicked += SetForSell;
                }
                else
                {
                    Pressable.Clicked += SummonOrSendHome;
                }

                // Looked up directly by id; Open only passes ids taken from the permanent sim
                // list.
                Sim = SimManager.PermanentSimLookup[simId];

                Color orange = new Color(165, 90, 23);
                Color middle = Color.Lerp(Color.White, orange, 0.33f);
                Color bottom = Color.Lerp(Color.White, orange, 0.66f);

                new UISim(main, simId, new Point(21, 0)).Align(Aligns.CenterLeft);

                UILabel name = new UILabel(main, "", new Rectangle(95, 8, 120, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.ShowAllNoPrint, TextStyleEnum.Body, true, true)
                { TruncateWithEllipsis = true }.Align(Aligns.TopLeft) as UILabel;
                name.SetText(Sim.Name);

                locationLabel = new UILabel(main, "", new Rectangle(95, 21, 120, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.ShowAllNoPrint, TextStyleEnum.Body, false, true)
                { TruncateWithEllipsis = true }.Align(Aligns.TopLeft) as UILabel;

                iconHome = new UISprite(main, "UI/Icons", "pet_home", new Point(20, 0)).Align(Aligns.CenterRight) as UISprite;
                // Its visibility is driven each frame in Update by the pet's follow flag.
                iconFollow = new UISim(main, 0, new Point(-8, -12), true, UISim.Types.Avatar, UISim.Outlines.TopSides).Align(Aligns.CenterRight) as UISim;

                // The hungry marker is built only if the pet is hungry when the row is created and
                // is not re-evaluated later. Otherwise hungryExclamation stays null, which Update
                // checks before animating it.
                if (Sim.Hungry)
                {
                    UISprite hungry = new UISprite(main, "UI/Icons", "pet_hungry", new Point(-8, 0)).Align(Aligns.CenterRight) as UISprite;
                    hungryExclamation = new UISprite(hungry, "UI/Icons", "pet_hungry_exc", new Point(-1, -4)).Align(Aligns.Center);
                }

                if (Sim is ScriptSim_Animal animalSim)
                {
                    // An owl without a personality gets one created and initialised here. This
                    // gives the later Personality reads and calls in this class an object to work
                    // on for owls.
                    if (animalSim.animalType == AnimalType.Owl && Sim.Personality == null)
                    {
                        Sim.Personality = new OwlPersonality();
                        Sim.Personality.Init(Sim);
                    }

                    // The localisation keys are resolved once and reused by the info sheet and
                    // SelectForCombat.
                    titleKey = TitleKey(animalSim);
                    descKey = DescriptionKey(animalSim);
                }

                SetLocationText(false);
            }

            /// <summary>
            /// Shows the name of the map the pet is on. If its level has no entry in the map
            /// lookup, the label is left unchanged. A shake happens only when the old text was
            /// non-empty and differs, so the first fill never shakes; the calls in this class all
            /// pass false.
            /// </summary>
            public void SetLocationText(bool shake)
            {
                string previous = locationLabel.RawText;

                if (GameStatePlayGame.Overview.MapLookup.ContainsKey(Sim.CurrentLevel))
                {
                    locationLabel.SetText(GameStatePlayGame.Overview.MapLookup[Sim.CurrentLevel].LevelName);

                    if (shake && previous.Length > 0 && previous != locationLabel.RawText)
                    {
                        locationLabel.Shake(1, UIElementBase.ShakeModes.Y);
                    }
                }
            }

            /// <summary>
            /// When this disabled row is selected, it disables the main action and shows a "not
            /// suitable" message naming the pet. Update re-enables the action once an enabled row
            /// is selected.
            /// </summary>
            protected override void DisabledUpdate()
            {
                if (IsSelfSelected)
                {
                    mainAction.Disabled = UIElementBase.DisabledValues.Disabled;

                    infoSheets.Set("", TextManager.GetSub("UI_Combat_Pet_NotSuitable", Sim.DisplayName));
                }
            }

            protected override void Update()
            {
                // Movement
                lerp += (lerp - (Root.SelectedElement == this ? 1 : 0)) * -0.5f;
                main.Offset.X = (int)System.Math.Round(MathHelper.Lerp(18, 0, lerp));
                // The tag drops 1 px while pressed directly, or while selected and the main action
                // hint is pressed.
                main.Offset.Y = Pressable.State == UIFeature_Pressable.States.Pressed || (IsSelfSelected && mainAction.Pressable.State == UIFeature_Pressable.States.Pressed) ? 1 : 0;

                // Show "home" only on main island
                iconHome.Visible = Sim.CurrentLevel == GameStatePlayGame.WILLOWDOWNMAPID;

                // A missing personality counts as not following.
                iconFollow.Visible = Sim.Personality?.ToldToFollow ?? false;

                // Sounds
                if (Manager.UsingMouse)
                {
                    // Plays the press sound on the frame the state becomes Pressed, and the
                    // release sound on the frame it leaves Pressed. Both sounds play with the
                    // mouse only.
                    if (Pressable.PreviousState != Pressable.State && Pressable.State == UIFeature_Pressable.States.Pressed)
                    {
                        SoundManager.Play("UI-ButtonDown-Paper");
                    }

                    if (Pressable.PreviousState == UIFeature_Pressable.States.Pressed && Pressable.State != Pressable.PreviousState)
                    {
                        SoundManager.Play("UI-ButtonUp-Paper");
                    }
                }

                // Type-specific actions
                if (Manager.UsingMouse)
                {
                    // With the mouse, the location label becomes an action prompt on the selected
                    // row. In stall and selector modes, unselected rows are blanked. In whistle
                    // mode, unselected rows keep showing their location.
                    if (petStall != null)
                    {
                        if (IsSelfSelected)
                        {
                            locationLabel.SetText(TextManager.Get("UI_Whistle_Sell"));
                        }
                        else
                        {
                            locationLabel.SetText("");
                        }
                    }
                    else if (petSelector != null)
                    {
                        if (IsSelfSelected)
                        {
                            locationLabel.SetText(TextManager.Get("UI_Whistle_Select"));
                        }
                        else
                        {
                            locationLabel.SetText("");
                        }
                    }
                    else if (IsSelfSelected)
                    {
                        if (Sim.Personality?.ToldToFollow ?? false)
                        {
                            locationLabel.SetText(TextManager.Get("UI_Whistle_Home"));
                        }
                        else
                        {
                            locationLabel.SetText(TextManager.Get("UI_Whistle_Summon"));
                        }
                    }
                    else
                    {
                        SetLocationText(false);
                    }

                    // The hint is hidden while the mouse is used, because the row label carries
                    // the prompt.
                    mainAction.Visible = false;
                }
                else
                {
                    // Without the mouse, the label always shows location and the hint is shown. In
                    // whistle mode the hint reads Home if the pet is following, Summon otherwise.
                    SetLocationText(false);

                    mainAction.Visible = true;
                    if (petSelector == null && petStall == null)
                    {
                        if (Sim.Personality?.ToldToFollow ?? false)
                        {
                            mainAction.SetText(TextManager.Get("UI_Whistle_Home"));
                        }
                        else
                        {
                            mainAction.SetText(TextManager.Get("UI_Whistle_Summon"));
                        }
                    }
                }

                // Refreshed every frame, so the sheet always describes the currently selected row.
                if (IsSelfSelected && infoSheets != null)
                {
                    infoSheets.Set(TextManager.Get(titleKey), TextManager.Get(descKey));
                }

                if (hungryExclamation != null)
                {
                    // The rounded sine gives a bob of -1, 0 or +1 px, with a period of about 63
                    // frames (2π / 0.1).
                    hungryExclamation.Offset.Y = hungryExclamation.OriginalOffset.Y + (int)System.Math.Round(System.Math.Sin(Root.Frames * 0.1f));
                }

                if (IsSelfSelected && Disabled == UIElementBase.DisabledValues.None)
                {
                    mainAction.Disabled = UIElementBase.DisabledValues.None;
                }
            }

            /// <summary>
            /// The stall holds one pet. A previous pet whose id is still in the lookup is taken off
            /// sale before this one is put on sale and recorded.
            /// </summary>
            private void SetForSell()
            {
                if (SimManager.PermanentSimLookup.ContainsKey(petStall.stall.petID))
                {
                    (SimManager.PermanentSimLookup[petStall.stall.petID] as ScriptSim_Animal)?.UnsetForSale();
                }

                (Sim as ScriptSim_Animal).SetForSale();
                petStall.stall.petID = Sim.UniqueID;

                // Closes the list first, then asks for a price between 1 and 9999. The chosen
                // value is written to the stall only through the callback.
                Manager.RequestCloseRoot();

                PopUpBoxPrefab.PopUpNumberInput(TextManager.Get("UI_GoodsStore_SetPrice"), 1, 9999, "UI_Set", v =>
                {
                    petStall.stall.setPrice = v;
                });
            }

            /// <summary>
            /// Passes the sim together with its localised title and description, then closes the
            /// screen.
            /// </summary>
            private void SelectForCombat()
            {
                petSelector.Set(Sim, TextManager.Get(titleKey), TextManager.Get(descKey));
                Manager.RequestCloseRoot();
            }

            /// <summary>
            /// Sends the pet home only if it is on the player's current map and already following.
            /// Any other case, including a follower on another map, takes the summon branch.
            /// </summary>
            private void SummonOrSendHome()
            {
                if (Sim.CurrentLevel == GameStatePlayGame.GetCurrentMapID() && Sim.Personality.ToldToFollow)
                {
                    SoundManager.Play("DogWhistleSendHome");
                    whistle.Sprite.Shake(1, UIElementBase.ShakeModes.X);
                    Sim.Personality.StopFollowing();
                }
                else
                {
                    SoundManager.Play("DogWhistleSummon");
                    whistle.Sprite.Shake(1, UIElementBase.ShakeModes.Y);

                    ScriptSim_Animal animal = Sim as ScriptSim_Animal;
                    // The pet is placed on a random valid tile around the player, converted to
                    // world coordinates. It falls back to the player's collision position when no
                    // tile is valid.
                    List<Point> valid = GameStatePlayGame.player.MovementComp.GetValidSurroundingTiles();
                    Point playerLocation = GameStatePlayGame.player.MovementComp.ActualCollision.Location;
                    if (valid.Count > 0)
                    {
                        playerLocation = TopDownMap.ToWorldPoint(valid.GetRandomItem(), false);
                    }

                    // Activates the pet, toggles its follow override, then moves it onto the
                    // current map and places it at that point.
                    Sim.Active = true;
                    Sim.Personality.ToggleFollowOverride();
                    Sim.CurrentLevel = GameStatePlayGame.GetCurrentMapID();
                    Sim.SetCurrentLocationAndDestination(playerLocation);
                }
            }

            /// <summary>
            /// Maps the animal type to a localisation key, and sheep additionally by species. Other
            /// types, and sheep of any other species, fall through to "UI_Unknown".
            /// </summary>
            public static string TitleKey(ScriptSim_Animal animal)
            {
                switch (animal.animalType)
                {
                    case AnimalType.Bumpa:

                        return "UI_Pet_Bumba";

                    case AnimalType.Cat:

                        return "UI_Pet_Cat";

                    case AnimalType.Dog:

                        return "UI_Pet_Dog";

                    case AnimalType.Owl:

                        return "UI_Pet_Fili";

                    case AnimalType.Pig:

                        return "UI_Pet_Pig";

                    case AnimalType.Sheep:

                        switch(animal.GetAnimalSpecies())
                        {
                            case AnimalSpecies.Ram:

                                return "UI_Pet_Ram";

                            case AnimalSpecies.Ewe:

                                return "UI_Pet_Ewe";

                        }

                        break;
                }

                return "UI_Unknown";
            }

            /// <summary>
            /// Same mapping as TitleKey but to the combat description keys, with the same
            /// "UI_Unknown" fallback.
            /// </summary>
            public static string DescriptionKey(ScriptSim_Animal animal)
            {
                switch (animal.animalType)
                {
                    case AnimalType.Bumpa:

                        return "UI_Combat_Pet_Bumba";

                    case AnimalType.Cat:

                        return "UI_Combat_Pet_Cat";

                    case AnimalType.Dog:

                        return "UI_Combat_Pet_Dog";

                    case AnimalType.Owl:

                        return "UI_Combat_Pet_Fili";

                    case AnimalType.Pig:

                        return "UI_Combat_Pet_Pig";

                    case AnimalType.Sheep:

                        switch (animal.GetAnimalSpecies())
                        {
                            case AnimalSpecies.Ram:

                                return "UI_Combat_Pet_Ram";

                            case AnimalSpecies.Ewe:

                                return "UI_Combat_Pet_Ewe";

                        }

                        break;
                }

                return "UI_Unknown";
            }
        }

        /// <summary>
        /// Zero-sized holder for the whistle sprite. Each frame it is pinned to the cursor and
        /// recoloured for the selected animal. The sprite is visible only in whistle mode.
        /// </summary>
        public class UIWhistleSprite : UIElementBase
        {
            private UISprite sprite;

            private InteractableObject petStall;
            private PetSelector petSelector;

            public UISprite Sprite
            {
                get
                {
                    return sprite;
                }
            }

            public UIWhistleSprite(UIElementBase parent, InteractableObject forPetStall, PetSelector forPetSelector): base(parent, new Rectangle(0, 0, 0, 0), false)
            {
                petStall = forPetStall;
                petSelector = forPetSelector;

                // Starts as the blue whistle; it is aligned center-right, 32 px from the holder's
                // origin.
                sprite = new UISprite(this, "UI/Whistle", "whistle_blue", new Point(32, 0)) { Visible = forPetStall == null && forPetSelector == null }.Align(Aligns.CenterRight) as UISprite;
            }

            private ScriptSim_Animal CurrentAnimal()
            {
                if (Root.SelectedElement is UIPetWhistle pet)
                {
                    if (pet.Sim is ScriptSim_Animal animal)
                    {
                        return animal;
                    }
                }

                return null;
            }

            protected override void Update()
            {
                // Anchors to the cursor's left edge, 1 px in, at the cursor's vertical centre.
                Offset.Location = new Point(Root.Cursor.Rect.Left + 1, Root.Cursor.Rect.Center.Y);

                ScriptSim_Animal curr = CurrentAnimal();

                // With no pet row selected, or a type not listed below, the last sprite set stays
                // shown.
                if (curr != null)
                {
                    switch (CurrentAnimal()?.animalType)
                    {
                        case AnimalType.Owl:

                            sprite.SetSprite("UI/Whistle", "whistle_filifrith");

                            break;


                        case AnimalType.Pig:

                            sprite.SetSprite("UI/Whistle", "whistle_brown");

                            break;

                        case AnimalType.Dog:

                            sprite.SetSprite("UI/Whistle", "whistle_orange");

                            break;

                        case AnimalType.Sheep:

                            sprite.SetSprite("UI/Whistle", "whistle_green");

                            break;

                        case AnimalType.Cat:

                            sprite.SetSprite("UI/Whistle", "whistle_blue");

                            break;

                        case AnimalType.Bumpa:

                            sprite.SetSprite("UI/Whistle", "whistle_bumpa");

                            break;
                    }
                }
            }
        }
    }
}
