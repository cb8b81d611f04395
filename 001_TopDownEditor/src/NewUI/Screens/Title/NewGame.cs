/*
 * Builds the new-character flow of the title menu: a character picker with hair and skin palette
 * choices, then a separate name-entry screen that starts the game. The constructor lays out the
 * picker, and Update keeps the preview colours in line with the selectors and reveals the option
 * panel once a character is chosen. The Next button calls ProceedToNaming, which closes this root
 * and opens a new one holding a second NewGame built with forNamingSection set, so that instance
 * only carries the name field and its button. Gender, hair and skin choices are kept in static
 * fields so they reach Begin, which passes them to the play state with the trimmed name.
 */
namespace TopDownEditor.NewUI.Screens.Title
{
    #region usings

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using MonoProtoFramework;
    using MonoProtoFramework.NewSprites;
    using MonoProtoFramework.NewUI;
    using System;

    #endregion usings

    internal class NewGame : UIElementBase
    {
        /// <summary>
        /// Only spaces are trimmed from the entered name; tabs and other whitespace stay.
        /// </summary>
        public static readonly char[] TRIM_CHARS = new char[] { ' ' };
        /// <summary>
        /// Static so the choices made on the picker instance are still there when the naming
        /// screen's button runs Begin.
        /// </summary>
        private static int lastSelectedHair, lastSelectedSkin;
        private static Gender lastSelectedGender;
        private UIElementBase additionalOptions, characterSlice;
        private CharacterSelect characterSelect;
        private PaletteSelector hairColour, skinColour;
        private ThreeSlice banner;
        private UITextInputFull nameEntry;
        private UIButton nameEntryAccept;
        private GameStateBase gameState;
        private bool ended;

        public NewGame(UIElementBase parent, GameStateBase gameState, bool forNamingSection)
            : base(parent, false)
        {
            // Stored before the early return below, because the naming instance needs it too; with
            // forNamingSection every other field stays null, which is why Update checks
            // additionalOptions first.
            this.gameState = gameState;
            // Skip cursor stuff
            if (forNamingSection) return;

            // Additional options, to show when character is selected
            additionalOptions = new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 76, 272, 82 * 2), UINineSliceBase.Modes.Regular, true, ScrollBar.Styles.Inventory)
                .Align(UIElementBase.Aligns.Center_Center);
            // Hair
            additionalOptions.Visible = false;
            // The hair label sits at y 40 with its selector at 54; the skin pair below repeats
            // this 40 pixels lower, at 80 and 94.
            new ThreeSlice(additionalOptions, "UI/ThreeSlice", "diary_pinned", new Point(0, 40), additionalOptions.Offset.Width - 56, TextManager.Get("UI_Character_Hair", null), -3, false, false, TextStyleEnum.Generic_Button, true, false, new Color(64, 30, 57))
                .Align(UIElementBase.Aligns.Top_Center);
            hairColour = new PaletteSelector(additionalOptions, new Point(0, 54), "Player", "Hair").Align(UIElementBase.Aligns.Top_Center) as PaletteSelector;
            // Skin
            new ThreeSlice(additionalOptions, "UI/ThreeSlice", "diary_pinned", new Point(0, 40 * 2), additionalOptions.Offset.Width - 56, TextManager.Get("UI_Character_Skin", null), -3, false, false, TextStyleEnum.Generic_Button, true, false, new Color(64, 30, 57))
                .Align(UIElementBase.Aligns.Top_Center);
            skinColour = new PaletteSelector(additionalOptions, new Point(0, 54 + 40), "Player", "Skin").Align(UIElementBase.Aligns.Top_Center) as PaletteSelector;
            // Confirm button
            var begin = new UIButton(additionalOptions, 0, 120, 96, TextManager.Get("UI_Next", null), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press)
                .Align(UIElementBase.Aligns.Top_Center);
            // Next hands over to the naming screen.
            begin.Activated += ProceedToNaming;
            // Character select display
            characterSlice = new UINineSlice(this, UINineSlice.Types.Paper_NewCharacter, new Rectangle(0, -56, 304, 86 * 2), UINineSliceBase.Modes.Regular, true, ScrollBar.Styles.Inventory)
            {
                RenderQueuedTextBeforeThis = true
            }.Align(UIElementBase.Aligns.Center_Center);
            // Its Option drives gender in Update: Left maps to Male, and anything else, None
            // included, maps to Female.
            characterSelect = new CharacterSelect(characterSlice);
            banner = new ThreeSlice(characterSlice, "UI/ThreeSlice", "banner_newcharacter", new Point(0, -8 * 2), characterSlice.Offset.Width - 16, TextManager.Get("UI_Character_WhoAreYou", null), 9, false, true, TextStyleEnum.Banner, true)
                .Align(UIElementBase.Aligns.Top_Center) as ThreeSlice;
            banner.AnimateIn(AnimationTypes.FadeSlideDown, 1, 1);
            {
                var back = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Back", UIManagerBase.Actions.UI_Cancel, specificKey: Keys.Escape);
                // The back hint on this root closes it through the manager.
                back.Activated += Manager.RequestCloseRoot;
            }
        }

        protected override void Update()
        {
            if (additionalOptions != null)
            {
                // Written every frame, even before a choice is made, so while Option is None the
                // stored gender is Female.
                lastSelectedGender = characterSelect.Option == CharacterSelect.Options.Left ? Gender.Male : Gender.Female;
                // When the option panel is hidden and a character has been chosen, the panel
                // animates in and two side banners are added to the character slice.
                if (!additionalOptions.Visible && characterSelect.Option != CharacterSelect.Options.None)
                {
                    // Show
                    additionalOptions.AnimateIn(AnimationTypes.FadeSlideUp, .75f, 7);

                    new ThreeSlice(characterSlice, "UI/Title", "banner", new Point(-140, 63), 70, null, 0, true)
                        .AnimateIn(AnimationTypes.SlideDown, 1, 4)
                        .Align(Aligns.Top_Left);
                    new ThreeSlice(characterSlice, "UI/Title", "banner2", new Point(139, 63), 70, null, 0, true)
                        .AnimateIn(AnimationTypes.SlideDown, 1, 4)
                        .Align(Aligns.Top_Left);
                }
                // Set character preview colours
                characterSelect.PaletteSwapInstance.Set("Hair", hairColour.ValueOrHover);
                characterSelect.PaletteSwapInstance.Set("Skin", 0);
                characterSelect.PaletteSwapInstance.Set(PlayerEntity.PaletteSkinTag(lastSelectedGender, 10), skinColour.ValueOrHover);
                // The preview shows ValueOrHover so a hovered swatch appears at once, but only
                // Value, the confirmed choice, is stored for Begin.
                lastSelectedHair = hairColour.Value;
                lastSelectedSkin = skinColour.Value;
            }
        }

        /// <summary>
        /// Closes the picker root and builds the naming root around a fresh NewGame n; n's name
        /// field and button are set from here because its own constructor returned early. The
        /// default name text depends on which character was chosen.
        /// </summary>
        void ProceedToNaming()
        {
            // Close self
            Manager.RequestCloseRoot();
            // Name entry and controls
            var root = Manager.AddNewRoot(false, true, false);
            // With forNamingSection true, n builds nothing itself, and its Update does nothing
            // because its additionalOptions is null.
            var n = new NewGame(root, gameState, true);
            var nameBack = new UINineSlice(root, UINineSlice.Types.Message_Generic, new Rectangle(0, -32, 192, 144), UINineSliceBase.Modes.Regular, true, ScrollBar.Styles.Inventory)
                .Align(UIElementBase.Aligns.Center_Center);
            UIElementBase nameEntryBanner = new ThreeSlice(nameBack, "UI/ThreeSlice", "banner_newcharacter", new Point(0, -8 * 2), nameBack.Offset.Width + 64, TextManager.Get("UI_Character_WhatName", null), 9, false, true, TextStyleEnum.Banner, true)
                .Align(UIElementBase.Aligns.Top_Center);
            nameEntryBanner.AnimateIn(AnimationTypes.FadeSlideDown, 1, 1);
            n.nameEntry = new UITextInputFull(nameBack, null, TextManager.Get(characterSelect.Option == CharacterSelect.Options.Left ? "UI_Character_NameA" : "UI_Character_NameB", null), 0, 48, 128, 1)
                .Align(UIElementBase.Aligns.Top_Center) as UITextInputFull;
            n.nameEntryAccept = new UIButton(nameBack, 0, 96, 96, TextManager.Get("UI_Begin", null), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press)
                .Align(UIElementBase.Aligns.Top_Center) as UIButton;
            // Empty text is ignored; Begin runs on this picker instance, so it uses this
            // instance's gameState along with the static choices.
            n.nameEntryAccept.Activated += () => { if (n.nameEntry.Text.Length > 0) Begin(n.nameEntryAccept.Root, n.nameEntry); };
            var back = new UI_ControlHint(root, UIRoot.Corners.BottomRight, "UI_Back", UIManagerBase.Actions.None, GameStatePlayGame.keybindings.GetButton(MappingLookup.UI_CANCEL), specificKey: Keys.Escape);
            // Going back from naming reopens the existing picker root rather than building a new
            // one.
            back.Activated += BackFromNaming;
        }

        /// <summary>
        /// Only acts when gameState is a GameStatePlayGame. Trimming can empty a name made of
        /// spaces: for example, "  " trims to length 0, which sets the field's Disabled to
        /// AllowActivation and starts nothing.
        /// </summary>
        void Begin(UIRoot root, UITextInputFull text)
        {
            var g = gameState as GameStatePlayGame;
            if (g != null)
            {
                var name = text.Text.Trim(TRIM_CHARS);
                text.Disabled = name.Length == 0 ? DisabledValues.AllowActivation : DisabledValues.None;
                if (name.Length > 0)
                    g.BeginNewGame(name, lastSelectedGender, lastSelectedHair, lastSelectedSkin);
            }
        }

        void BackFromNaming()
        {
            // Ignored while the renderer is mid transition.
            if (Renderer.Instance.Transitioning) return;
            Manager.RequestCloseRoot();
            // Re-adds this instance's own Root, the picker with its earlier choices, after closing
            // the naming root, then drops it in and replays the banner animation.
            Manager.AddRoot(Root, false);
            Root.AnimateRootDrop();
            banner.AnimateIn(AnimationTypes.FadeSlideDown, 1, 1);
        }
    }
}
