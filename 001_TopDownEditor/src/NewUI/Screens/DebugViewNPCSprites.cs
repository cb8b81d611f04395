/*
 * Debug screen that lists every aging character as a row with editable base skin, base hair and
 * gender, plus previews of the adult and each life stage. Open creates a blurred root that closes
 * on cancel. The constructor stacks one Character row per entry of
 * CharacterManager.AgingCharacters in a scrollable box and adds a save hint that writes the
 * character animations and shows a confirmation popup. Each row's side lists write straight into
 * its AgingSetup. Each row's Update maps the mouse position over the palette sprite onto palette
 * rows for all of that row's stage previews.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Screens
{
    class DebugViewNPCSprites : UIElementBase
    {

        #region Open
        public static void Open()
        {
            UIRoot rootScreen = UIManager.Instance.AddNewRoot(false, true, true);
            rootScreen.BlurGameWorld = MonoProtoFramework.Blurer.Modes.Constant;
            rootScreen.CloseOnCancel = UIRoot.CloseStyles.InstantAll;

            new DebugViewNPCSprites(rootScreen);
        }
        #endregion

        private DebugViewNPCSprites(UIElementBase parent) : base(parent, false)
        {
            UIScrollableBox scrollableBox = new UIScrollableBox(this, new Rectangle(0, 24, 640, 336), UINineSlice.Types.Invisible, true, false);
            int pos = 0;

            // Rows are stacked by their own height, 68 pixels each.
            foreach (var character in CharacterManager.AgingCharacters)
            {
                Character ch = new Character(scrollableBox, new Point(0, pos), character);
                pos += ch.Offset.Height;
            }
            UI_ControlHint hint = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Save", UIManagerBase.Actions.Accept);
            hint.Activated += () =>
            {
                CharacterManager.SaveCharacterAnims();
                PopUpBoxPrefab.PopUpSimpleText("UI_Save", null, null, 0, UIRoot.ClickOutsideActions.OnePress, 180, null, null, true, null);
            };
        }

        #region Character
        class Character : UIElementBase
        {
            /// <summary>
            /// Maps each stage NPC to its full-sprite preview; Update applies palette picks through
            /// the keys and reads palette row counts from the first key.
            /// </summary>
            Dictionary<ScriptSimBase, UISim> list;

            UISprite paletteSelector;

            AgingSetup aging;
            CharacterInfo adult;

            UISideList baseSkin;
            UISideList baseHair;

            public Character(UIElementBase parent, Point offset, AgingSetup aging) : base(parent, new Rectangle(offset.X, offset.Y, 640, 68), false)
            {
                this.aging = aging;
                adult = aging.Adult;
                list = new Dictionary<ScriptSimBase, UISim>();
                new UILabel(this, adult.Name, Point.Zero, UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.PixelFontOutline);


                // Horizontal layout: the adult full sprite sits at x 240, then each of the four
                // stage slots is 40 pixels wide whether or not that stage exists, so baby, child,
                // adult and elder land at 288, 328, 368 and 408.
                int pos = 240;
                ScriptSim_NPC npc = new ScriptSim_NPC(adult, new SimRoutine()) { UniqueID = 1 };
                UISim sim = new UISim(this, npc, new Point(pos, 32), false, UISim.Types.FullSprite, UISim.Outlines.None, null, false);
                pos += 48;

                // The global year is forced to 0 while the stage NPCs are built, so their birth
                // dates count back from year 0, e.g. the child's DOB year becomes 0 - 10 = -10; it
                // is restored at the end of the constructor.
                int year = GameStatePlayGame.CURRENT_YEAR;
                GameStatePlayGame.CURRENT_YEAR = 0;
                for (int i = 1; i <= 4; i++)
                {
                    int id;
                    // The loop index picks the stage: 1 baby (through default), 2 child, 3 adult,
                    // 4 elder.
                    switch (i)
                    {
                        default: id = aging.BabyID; break;
                        case 2: id = aging.ChildID; break;
                        case 3: id = aging.AdultID; break;
                        case 4: id = aging.ElderID; break;
                    }

                    // A negative id means this setup has no character for that stage; the slot's
                    // width is still consumed.
                    if (id >= 0)
                    {
                        npc = new ScriptSim_NPC(CharacterManager.Characters[id], new SimRoutine()) { UniqueID = 1 };
                        npc.saveData.DOB = new Birthdate(GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON, GameStatePlayGame.CURRENT_YEAR);
                        // A palette swap is attached only when the setup has hair or skin
                        // variants; Update's null-conditional calls skip the others.
                        if (aging.HasHairColorVariants || aging.HasSkinToneVariants) npc.AnimComp.PaletteSwap = new PaletteSwapInstance(adult.Name);
                        switch (i)
                        {
                            case 1:
                                npc.Age = 3;
                                break;
                            case 2:
                                npc.Age = 10;
                                npc.saveData.DOB.year -= 10;
                                break;
                            case 3:
                                npc.Age = 20;
                                npc.saveData.DOB.year -= 20;
                                break;
                            case 4:
                                npc.Age = 70;
                                npc.saveData.DOB.year -= 70;
                                break;
                        }
                        // Small avatars run along the top at x 64 + 26i, i.e. 90, 116, 142 and
                        // 168.
                        new UISim(this, npc, new Point(64 + i * 26, -4), false, UISim.Types.Avatar, UISim.Outlines.None, null, false);
                        list.Add(npc, new UISim(this, npc, new Point(pos, 32), false, UISim.Types.FullSprite, UISim.Outlines.None, null, false));
                    }
                    pos += 40;
                }

                // Six skin labels, "Unknown" then 1 to 5; like the lists below, the callback
                // writes the chosen index straight into the setup.
                baseSkin = new UISideList(this, "Base Skin", new List<string>() { "Unknown", "1", "2", "3", "4", "5" }, new Point(16, 20), 192, aging.BaseSkin, (int v) => aging.BaseSkin = v, UISideList.Styles.Default);
                List<string> hairColors = new List<string>();
                foreach (object c in Enum.GetValues(typeof(AgingSetup.HairColors)))
                {
                    // Each enum name is shown with "Natural" and "Dye" removed, so two values can
                    // end up with the same label.
                    hairColors.Add(c.ToString().Replace("Natural", "").Replace("Dye", ""));
                }
                baseHair = new UISideList(this, "Base Hair", hairColors, new Point(16, 35), 192, aging.BaseHair, (int v) => aging.BaseHair = v, UISideList.Styles.Default);
                new UISideList(this, "Gender", new List<string>() { "Male", "Female" }, new Point(16, 50), 192, aging.Gender, (int v) => aging.Gender = v, UISideList.Styles.Default);
                // The palette sprite exists only with variants; otherwise paletteSelector stays
                // null and Update never reads the mouse position over it.
                if (aging.HasHairColorVariants || aging.HasSkinToneVariants) paletteSelector = (new UISprite(this, "UI/Misc", "npc_palette", new Point(-32, 0))).Align(Aligns.TopRight) as UISprite;

                GameStatePlayGame.CURRENT_YEAR = year;
            }

            /// <summary>
            /// While the mouse is over the row, every stage preview's palette is set each frame;
            /// outside the palette sprite both picks fall back to row 0.
            /// </summary>
            protected override void Update()
            {
                if (MouseOver())
                {
                    int x = 0, y = 0;
                    if (paletteSelector?.MouseOver() ?? false)
                    {
                        if (aging.HasHairColorVariants)
                        {
                            // Each 10-pixel cell is one palette row, clamped to the last row: x 37
                            // gives row 3, but with only three hair rows it becomes 2.
                            x = Math.Min(list.First().Key.AnimComp.PaletteSwap.GetCollectionRowsLength(1) - 1, paletteSelector.MousePositionInside.X / 10);
                        }
                        if (aging.HasSkinToneVariants)
                        {
                            // Skin rows (collection 0) follow the vertical position, while hair
                            // rows (collection 1) follow the horizontal one.
                            y = Math.Min(list.First().Key.AnimComp.PaletteSwap.GetCollectionRowsLength(0) - 1, paletteSelector.MousePositionInside.Y / 10);
                        }
                    }
                    foreach (var item in list)
                    {
                        item.Key.AnimComp.PaletteSwap?.Set(0, y);
                        item.Key.AnimComp.PaletteSwap?.Set(1, x);
                    }
                }
            }
        }
        #endregion
    }
}
