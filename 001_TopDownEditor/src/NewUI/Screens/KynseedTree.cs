/*
 * Builds the kynseed tree screen in its own UI root: an uproot button at the top, then a
 * scrollable column of character cards, one per entry in the save's person history. Each card
 * shows the person's avatar, a name banner and six progress bars (three core targets and three
 * challenges), plus a spouse avatar and a centred row of child avatars. Pressing uproot asks for
 * confirmation before closing every root and moving the game on. Only Open can create the screen,
 * since the constructor is private and attaches to the root Open adds. Without a mouse, Update
 * scrolls the column to follow the selected card.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Screens
{
    class KynseedTree : UIElementBase
    {
        /// <summary>
        /// Holds the uproot button, every card and a trailing spacer; Update moves its content to
        /// follow the selection.
        /// </summary>
        UIScrollableBox scrollBox;

        /// <summary>
        /// The constructor attaches itself to the new root, so nothing needs to be kept or returned
        /// here.
        /// </summary>
        public static void Open()
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot();
            root.HideMainOverlay = true;
            new KynseedTree(root);
        }
        private KynseedTree(UIElementBase parent) : base(parent)
        {
            // The box takes this element's size as it is at construction time.
            scrollBox = new UIScrollableBox(this, new Rectangle(0, 0, Offset.Width, Offset.Height));
            UIEmpty uproot = new UIEmpty(scrollBox, new Rectangle(0, 37, 128, 46)) { Selectable = true };
            var ts = new ThreeSlice(uproot, "UI/KynseedTree", "uproot", Point.Zero, 32, TextManager.Get("UI_KynseedTree_Uproot"), 14);
            // The button grows with the localized label: its rendered width plus 96 pixels for the
            // slice ends. The wrapper copies that width so selection and alignment cover the whole
            // button.
            ts.Offset.Width = ts.Label.RenderedWidth + 96;
            uproot.Offset.Width = ts.Offset.Width;
            var pressable = uproot.AddFeature(new UIFeature_Pressable(uproot, Actions.A)) as UIFeature_Pressable;
            pressable.StateChanged += () =>
            {
                // Moving the slice down 2 pixels while pressed gives a pushed look; any other
                // state puts it back at 0.
                ts.Offset.Y = pressable.State == UIFeature_Pressable.States.Pressed ? 2 : 0;
            };
            pressable.Clicked += ConfirmUproot;
            uproot.Align(Aligns.TopMiddle);

            // Cards start at y 112, below the button, and step 180 apart; Update uses the same 180
            // step to turn a card's position into a scroll offset.
            int y = 112;
            foreach(var person in GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory)
            {
                new CharacterCard(scrollBox, person, y);
                y += 180;
            }
            
            // This 1x1 spacer sits 80 pixels past where the next card would start, which extends
            // the scrollable content below the last card.
            new UIEmpty(scrollBox, new Rectangle(0, y + 80, 1, 1));
            var close = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Close", mapping: Actions.B);
            var help = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Help", mapping: Actions.LeftTrigger);
            close.Activated += Manager.RequestCloseRoot;
            help.Activated += Help;

            // The help popup opens once per save, because the flag is set as soon as it has been
            // shown.
            if (!GameStatePlayGame.saveData.PlayerData.KynseedTreeTutorialCompleted)
            {
                Help();
                GameStatePlayGame.saveData.PlayerData.KynseedTreeTutorialCompleted = true;
            }
        }
        private void Help()
        {
            PopUpBoxPrefab.PopUpScrollingText(TextManager.Get("UI_KynseedTask_Help"), null, clickOutside: UIRoot.ClickOutsideActions.Cancel);
        }

        protected override void Update()
        {
            if (!Manager.UsingMouse)
            {
                // Dividing the selected element's parent Y by 180 gives a row index, and the
                // content scrolls up by that many rows. For example, a card at y 292 gives 292/180
                // = 1 and scrolls up 180; the first card at 112 gives 0.
                int index = (Root.SelectedElement.Parent.Offset.Y / 180);
                scrollBox.Content.SetScroll(new Vector2(0, -(index * 180)));
            }
        }

        private void ConfirmUproot()
        {
            // The Yes callback closes all roots before starting the uproot; AddCancelButton gives
            // the player a way to back out.
            PopUpBoxPrefab.PopUpSimpleText("UI_KynseedTree_UprootQuestion", "UI_Yes", delegate
            {
                Manager.RequestCloseAllRoots();
                GameStatePlayGame.UprootGoToFairweather();
            }).AddCancelButton();
        }

        private class CharacterCard : UIElementBase
        {
            UISim player;
            /// <summary>
            /// The card is 96 wide from x -32 and is then aligned top-middle within the scroll box.
            /// </summary>
            public CharacterCard(UIElementBase parent, PersonInfo person, int y) : base(parent, new Rectangle(-32, y, 96, 128))
            {
                Align(Aligns.TopMiddle);
                UISprite back = new UISprite(this, "UI/KynseedTree", "avatar_back", new Point(-64, 22)) { Selectable = true };

                // The name banner sits 22 pixels above the avatar back and is centred on it.
                UIElementBase cardSlice = new ThreeSlice(back, "UI/KynseedTree", "name_banner", new Point(0, -22), textStyle: MonoProtoFramework.TextStyleEnum.KYNSEED_TREE).Align(Aligns.TopMiddle);
                UILabel label = new UILabel(cardSlice, person.Name, new Point(0, 3), align: UILabel.TextHAlignments.Center, writeStyle: UILabel.WriteStyles.Instant, style: MonoProtoFramework.TextStyleEnum.SMALL_GOLD).Align(Aligns.TopMiddle) as UILabel;
                // The banner is at least 96 wide, or else label width plus 56; a 60-pixel name
                // gives 116.
                cardSlice.Offset.Width = Math.Max(96, label.RenderedWidth + 56);
                player = new UISim(back, person, new Point(3, 2), UISim.Types.BigAvatar);
                Init(person, this);
            }
            private void Init(PersonInfo person, UIElementBase cardSlice)
            {
                // Indices 0 to 2 select money, reputation and relationships through Objective's
                // switch, in rows 28 pixels apart. The three challenges then fill rows 3 to 5.
                for (int i = 0; i < 3; i++)
                {
                    new Objective(this, new Point(32, i * 28), person, i);
                }
                new Objective(this, new Point(32, 3 * 28), person.challenge1);
                new Objective(this, new Point(32, 4 * 28), person.challenge2);
                new Objective(this, new Point(32, 5 * 28), person.challenge3);

                // A spouse avatar appears only when the id is positive and found in the permanent
                // lookup.
                if (person.Spouse > 0)
                {
                    if (SimManager.PermanentSimLookup.ContainsKey(person.Spouse))
                    {
                        // player.Parent is the back sprite and its parent is the card, so this
                        // sprite is a sibling of the back, placed 40 pixels left of it and 16
                        // down.
                        UISprite spouse = new UISprite(player.Parent.Parent, "UI/KynseedTree", "avatar_back_small", player.Parent.Offset.Location + new Point(-40, 16)) { Selectable = true };
                        new Tooltip(spouse, SimManager.PermanentSimLookup[person.Spouse].DisplayName, true);
                        new UISim(spouse, SimManager.PermanentSimLookup[person.Spouse], new Point(3), false, UISim.Types.Avatar);
                    }
                }

                // Child slots are 37 apart, less a 6-pixel trailing gap, and the row is centred.
                // For 3 children the width is 105, start is -52, and the x offsets from the back
                // are -24, 13 and 50.
                int width = person.ChildData.Count * 37 - 6;
                int start = -(width / 2);
                for (int i = 0; i < person.ChildData.Count; i++)
                {
                    UISprite child = new UISprite(player.Parent.Parent, "UI/KynseedTree", "avatar_back_small", player.Parent.Offset.Location + new Point(28 + start + i * 37, 64)) { Selectable = true };
                    new Tooltip(child, person.ChildNames[i], true);
                    // ChildNames must have at least as many entries as ChildData, since both are
                    // indexed by i.
                    var simInfo = PlayerSavedData.GenerateNPCFromChildData(person.ChildObjectFromData(i), person.ChildNames[i]);

                    new UISim(child, simInfo, new Point(3), false, UISim.Types.Avatar);
                }
            }
        }
        private class Objective : UIElementBase
        {
            /// <summary>
            /// A coreChallenge of 0 means money, 1 means reputation, and any other value means
            /// relationships.
            /// </summary>
            public Objective(UIElementBase parent, Point offset, PersonInfo person, int coreChallenge) : base(parent, new Rectangle(offset.X, offset.Y, 180, 26), true)
            {
                string label;
                int value;
                int target;
                string color;

                switch (coreChallenge)
                {
                    case 0:
                        label = "UI_KynseedTask_Money";
                        value = person.MoneyEarned;
                        target = person.MoneyTarget;
                        color = "yellow";
                        new Tooltip(this, TextManager.Get("UI_KynseedTaskDesc_Money"), true);
                        break;
                    case 1:
                        label = "UI_KynseedTask_Reputation";
                        value = person.RepEarned;
                        target = person.RepTarget;
                        color = "blue";
                        new Tooltip(this, TextManager.Get("UI_KynseedTaskDesc_Reputation"), true);
                        break;
                    default:
                        label = "UI_KynseedTask_Relationships";
                        value = person.RelationshipsEarned;
                        target = person.RelationshipsTarget;
                        color = "red";
                        new Tooltip(this, TextManager.Get("UI_KynseedTaskDesc_Relationships"), true);
                        break;
                }
                // The float division gives the fill ratio; a zero target with positive progress
                // gives infinity, which Init clamps to 1.
                Init(TextManager.Get(label), $"{value}/{target}", color, (float)value / target);
            }
            public Objective(UIElementBase parent, Point offset, PlayerChallenge challenge) : base(parent, new Rectangle(offset.X, offset.Y, 180, 26), true)
            {
                // The challenge type's enum name completes both the label key and the tooltip key,
                // and "purple" falls to the default fill colour.
                Init(TextManager.Get("UI_KynseedTask_" + challenge.challengeType.ToString()), $"{challenge.Current}/{challenge.Target}", "purple", (float)challenge.Current / challenge.Target);
                new Tooltip(this, TextManager.Get("UI_KynseedTaskDesc_" + challenge.challengeType.ToString()), true);
            }
            private void Init(string left, string right, string color, float value)
            {
                // Only values above 1 are clamped; a negative ratio passes through unchanged.
                if (value > 1) 
                    value = 1;
                // This is the 161-pixel track that the coloured fill is drawn inside.
                UIEmpty highlight = new UIEmpty(this, new Rectangle(13, 1, 161, 24)) { FillColor = new Color(64, 30, 57) };
                ThreeSlice ts = new ThreeSlice(this, "UI/KynseedTree", "challengebar", Point.Zero, Offset.Width, null, 0, false, false);
                new UISprite(ts, "UI/KynseedTree", "challengebar_circle_" + color, new Point(1, 7));
                new UILabel(ts, left, new Point(18, 5), style: MonoProtoFramework.TextStyleEnum.SELL_VALUE);
                new UILabel(ts, right, new Point(-8, 5), align: UILabel.TextHAlignments.Right, style: MonoProtoFramework.TextStyleEnum.SELL_VALUE).Align(Aligns.TopRight);
                Color c;
                // Any colour name not listed here, including "purple", gets the default colour.
                switch (color)
                {
                    case "red": 
                        c = new Color(224, 39, 39); 
                        break;
                    case "blue": 
                        c = new Color(37, 111, 192); 
                        break;
                    case "yellow": 
                        c = new Color(239, 162, 0); 
                        break;
                    default: 
                        c = new Color(182, 117, 198);
                        break;
                }
                // The fill width is floor(161 × value); for example, 0.5 gives 80 pixels.
                new UIEmpty(highlight, new Rectangle(0, 0, (int) Math.Floor(MathHelper.Lerp(0, highlight.Offset.Width, value)), 24)).FillColor = c;
                // The end cap is added only when the bar is complete.
                if (value >= 1)
                {
                    new UISprite(ts, "UI/KynseedTree", "challengebar_end_" + color, new Point(9, 3)).Align(Aligns.TopRight);
                }
            }
        }
    }
}
