/*
 * Keeps a set of keyed panels where only the selected one is shown, with an animated strip of tabs
 * across the top or down the side to pick between them. TabbedPanels holds the panels under one
 * container and owns a nested Tabs strip, which owns one Tab per key. Clicks and controller
 * scrolling both go to SelectPanelOrTab, which records the previous and current keys and sets
 * RunAction. It then resets the two tabs' animation progress, reorders tab drawing, hides every
 * panel, shows the chosen one and raises ChangeTab. Each frame Tabs.Update finds the current tab,
 * steps every tab's size animation and lays the tabs out, while each Tab.Update compares its key
 * to currentPanel to pick sprites and run its action. The nested classes read currentPanel,
 * previousPanel and RunAction straight from the owner, so those fields are the shared selection
 * state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI
{
    partial class TabbedPanels : UIElementBase
    {
        /// <summary>
        /// Counts tabs, not panels; tabs added through AddTabWithoutPanel have no panel, so this
        /// can exceed the number of panels.
        /// </summary>
        public int Count { get { return tabs.tabs.Count; } }

        /// <summary>
        /// OnUpdate runs a tab's action in the next Tab.Update that sees it become selected.
        /// Immediately runs it inside SelectPanelOrTab through SetSelectedInstantly, which also
        /// marks the tab selected so Update does not run it again. Never runs it on neither path.
        /// </summary>
        public enum RunActions { OnUpdate, Immediately, Never }
        /// <summary>
        /// Set by each SelectPanelOrTab call that changes the key, and by AddTabWithoutPanel for
        /// the first tab; every Tab.Update reads it when its tab becomes selected.
        /// </summary>
        protected RunActions RunAction { get; private set; }

        /// <summary>
        /// Top lays tabs left to right, overlapping, and opens the selected one wide enough for its
        /// label; Side stacks them 33 px apart and widens the selected one slightly.
        /// </summary>
        public enum Styles { Top, Side }

        /// <summary>
        /// Key of the selected tab, which may belong to a tab with no panel; stays null until the
        /// first selection.
        /// </summary>
        string currentPanel;
        /// <summary>
        /// Key selected before the current one; its tab keeps easing its lerp back down to 0 in
        /// UpdateTabSize instead of snapping closed.
        /// </summary>
        string previousPanel;

        public string CurrentPanelKey { get { return currentPanel; } }
        /// <summary>
        /// Linear search by key over the tabs in insertion order, e.g. keys "a", "b", "c" with "c"
        /// current gives 2; gives -1 when no tab matches, such as before anything is selected.
        /// </summary>
        public int CurrentPanelId
		{
			get
			{
				for (int i = 0; i < tabs.tabs.Count; i++)
                {
					if (tabs.tabs[i].key == currentPanel)
                    {
						return i;
                    }
                }
				return -1;
			}
        }
        /// <summary>
        /// Looks the current key up in the panels dictionary, so it throws when the current tab has
        /// no panel or when nothing has been selected yet.
        /// </summary>
        public UIElementBase CurrentPanel { get { return panels[CurrentPanelKey]; } }

        /// <summary>
        /// Raised at the end of each SelectPanelOrTab call that changes the key.
        /// </summary>
        public event Action ChangeTab;

        public partial class Tabs : UIElementBase
        {
            /// <summary>
            /// Insertion order is layout order and the index order used by CurrentPanelId, GetKey
            /// and SelectPanelOrTab(int).
            /// </summary>
            public List<Tab> tabs { get; private set; }
            /// <summary>
            /// Owner whose selection fields the strip and its tabs read, and through which they
            /// select.
            /// </summary>
            TabbedPanels tabbedPanels;
            public Styles Style { get; private set; }
            /// <summary>
            /// Open width shared by every Top tab: the largest of 56 plus each label's rendered
            /// width, e.g. a 44 px label makes it at least 100.
            /// </summary>
            int maxTabSize;

            /// <summary>
            /// Controller button hints beside the strip, created only once a controller has been
            /// used last.
            /// </summary>
            UISprite shoulder1, shoulder2;

            /// <summary>
            /// Starts as a zero-sized element at the given offset and binds two navigation actions
            /// that step through the tabs.
            /// </summary>
            public Tabs(UIElementBase parent, TabbedPanels tabbedPanels, Styles style, Point offset)
                : base(parent, new Rectangle(offset.X, offset.Y, 0, 0))
            {
                Style = style;

                tabs = new List<Tab>();

                this.tabbedPanels = tabbedPanels;

                // Top style uses the tab left/right actions and Side the secondary tab up/down
                // actions; the first bound action steps back one tab and the second steps forward
                // one.
                UIManagerBase.Actions move = UIManagerBase.Actions.UI_NAV_TAB_LEFT;
                UIManagerBase.Actions prev = UIManagerBase.Actions.UI_NAV_TAB_RIGHT;
                if (style == Styles.Side)
                {
                    move = UIManagerBase.Actions.UI_NAV_SECONDARY_TAB_UP;
                    prev = UIManagerBase.Actions.UI_NAV_SECONDARY_TAB_DOWN;
                }

                AddFeature(new UIFeature_Pressable(this, move, activeMode: UIFeature_Pressable.ActiveModes.LocalFocus, delayFire: true, clicked: new Action(() => ScrollThrough(-1))), true);
                AddFeature(new UIFeature_Pressable(this, prev, activeMode: UIFeature_Pressable.ActiveModes.LocalFocus, delayFire: true, clicked: new Action(() => ScrollThrough(1))), true);
            }

            /// <summary>
            /// The new tab goes to the end of the list but to the back of the drawing order, so
            /// earlier tabs draw over later ones until a selection reorders them.
            /// </summary>
            public Tab Add(string key, string icon, string label, Action action = null, SideColors color = SideColors.Green, NewSprite customIcon = null)
            {
                Tab tab = new Tab(this, key, icon, label, action, color, customIcon);
                tabs.Add(tab);
                SendChildToBack(tab);
                if (tab.Label != null)
                {
                    maxTabSize = Math.Max(maxTabSize, 56 + tab.Label.RenderedWidth);
                }
                return tab;
            }

            /// <summary>
            /// Resets the shared open width so that the labels of tabs added afterwards set it
            /// again from scratch.
            /// </summary>
            public void Clear()
            {
                maxTabSize = 0;
                foreach (Tab tab in tabs)
                {
                    tab.Destroy();
                }

                tabs.Clear();
            }

            /// <summary>
            /// Staggers a bounce across the tabs: the second argument drops by 1/count per tab from
            /// 2, so four tabs get 2, 1.75, 1.5 and 1.25.
            /// </summary>
            public void Animate()
            {
                float offset = 1f / tabs.Count;
                for (int i = 0; i < tabs.Count; i++)
                {
                    tabs[i].AnimateIn(AnimationTypes.Bounce, 2f - (i * offset), -1f);
                }
            }

            /// <summary>
            /// Routes tab clicks and scrolling to the owner with the default RunAction of OnUpdate,
            /// so the tab's action runs on its next update.
            /// </summary>
            protected void SelectTab(string key)
            {
                tabbedPanels.SelectPanelOrTab(key, onlyIfDifferent: false);
            }

            /// <summary>
            /// Order matters: sizes need the current tab's index, and positions are then built from
            /// the widths just computed.
            /// </summary>
            protected override void Update()
            {
                UpdateShoulders();

                // Running coordinate, horizontal for Top starting at 8 and vertical for Side
                // starting at 0.
                int x = 0;
                switch (Style)
                {
                    case Styles.Top:
                        x = 8;
                        break;
                    case Styles.Side:
                        x = 0;
                        break;
                }

                // Stays 0 when no tab matches the current key.
                int currentTabId = 0;

                for (int i = 0; i < tabs.Count; i++)
                {
                    if (tabs[i].key == tabbedPanels.currentPanel)
                    {
                        currentTabId = i;
                        break;
                    }
                }

                // Top tabs get the shared open width; Side tabs get null and keep their own
                // maximum of 38.
                for (int i = 0; i < tabs.Count; i++)
                {
                    if (Style == Styles.Top)
                    {
                        tabs[i].UpdateTabSize(maxTabSize, i, currentTabId);
                    }
                    else
                    {
                        tabs[i].UpdateTabSize(null, i, currentTabId);
                    }
                }

                foreach (Tab tab in tabs)
                {
                    switch (Style)
                    {
                        case Styles.Top:
                            // Each Top tab overlaps the next by 10 px, e.g. widths 40, 100, 40
                            // give X positions 8, 38 and 128; the position is refreshed only when
                            // X actually changed.
                            if (tab.Offset.X != x)
                            {
                                tab.Offset.X = x;
                                tab.UpdatePosition(true);
                            }

                            x += tab.Offset.Width - 10;
                            break;
                        case Styles.Side:
                            // Side tabs sit at fixed steps of 33 px: 0, 33, 66 and so on, whatever
                            // their height.
                            tab.Offset.Y = x;

                            x += 33;
                            break;
                    }
                }
            }

            /// <summary>
            /// Hides the hints when the last input came from a non-controller device; otherwise
            /// creates them once, keeps them above the tabs, shows them only where the binding
            /// matches the pictured button, and moves them next to the end tabs.
            /// </summary>
            private void UpdateShoulders()
            {
                if (BaseGame.LastUsedController == false)
                {
                    if (shoulder1 != null)
                    {
                        shoulder1.Visible = false;
                        shoulder2.Visible = false;
                    }
                    return;
                }
                else
                {
                    // The frame that creates the hints returns straight away, so visibility and
                    // positions first apply on the next frame. Top creation reads tabs[0], so the
                    // strip must already hold a tab.
                    if (shoulder1 == null)
                    {
                        switch (Style)
                        {
                            case Styles.Top:
                                shoulder1 = new UISprite(this, "UI/Tabs", "top_left_xbox", new Point(0, -tabs[0].Offset.Height - 11));

                                shoulder2 = new UISprite(this, "UI/Tabs", "top_right_xbox", new Point(0, -tabs[0].Offset.Height - 11)).Align(Aligns.Right) as UISprite;
                                break;
                            case Styles.Side:
                                shoulder1 = new UISprite(this, "UI/Tabs", "left_up_xbox", new Point(-24, -26));

                                shoulder2 = new UISprite(this, "UI/Tabs", "left_down_xbox", new Point(-24, 4));
                                break;
                        }
                        return;
                    }

                    // A selection brings a tab to the top of this strip's children, so both hints
                    // are raised again whenever one of them is no longer last.
                    if (children.Last() != shoulder2)
                    {
                        BringChildToTop(shoulder1);
                        BringChildToTop(shoulder2);
                    }

                    // A hint shows only when there is more than one tab and the action is still
                    // bound to the shoulder or trigger that its sprite pictures.
                    switch (Style)
                    {
                        case Styles.Top:
                            shoulder1.Visible = tabs.Count > 1 && GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_TAB_PREV].MappedButton == Buttons.LeftShoulder;
                            shoulder2.Visible = tabs.Count > 1 && GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_TAB_NEXT].MappedButton == Buttons.RightShoulder;
                            break;
                        case Styles.Side:
                            shoulder1.Visible = tabs.Count > 1 && GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_SECONDARYTAB_PREV].MappedButton == Buttons.LeftTrigger;
                            shoulder2.Visible = tabs.Count > 1 && GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_SECONDARYTAB_NEXT].MappedButton == Buttons.RightTrigger;
                            break;
                    }

                    switch (Style)
                    {
                        case Styles.Top:
                            // Top hints follow the first tab's left edge plus 6 and the last tab's
                            // right edge minus 6, and drop 2 px when their tab is not the selected
                            // one.
                            shoulder1.Offset.X = tabs[0].Offset.X + 6;
                            shoulder1.Offset.Y = shoulder1.OriginalOffset.Y + (tabbedPanels.currentPanel == tabs[0].key ? 0 : 2);

                            shoulder2.Offset.X = tabs.Last().Offset.Right - 6;
                            shoulder2.Offset.Y = shoulder2.OriginalOffset.Y + (tabbedPanels.currentPanel == tabs.Last().key ? 0 : 2);
                            break;
                        case Styles.Side:
                            // Side: only the down hint moves, to 2 px below the last tab; the up
                            // hint keeps its fixed offset.
                            if (tabs.Count > 0)
                            {
                                shoulder2.Offset.Y = tabs.Last().Offset.Bottom + 2;
                            }
                            break;
                    }
                }
            }

            /// <summary>
            /// Steps one tab and wraps: with 3 tabs, going back from index 0 gives -1, which
            /// becomes 2, and going forward from 2 gives 3, which becomes 0. If no tab matches the
            /// current key, the first tab is picked. With one tab or none it returns without a
            /// sound.
            /// </summary>
            private void ScrollThrough(int direction)
            {
                if (tabs.Count <= 1)
                {
                    return;
                }

                int index = 0;

                for (int i = 0; i < tabs.Count; i++)
                {
                    if (tabs[i].key == tabbedPanels.currentPanel)
                    {
                        index = i + direction;
                        break;
                    }
                }

                if (index == -1)
                {
                    index = tabs.Count - 1;
                }

                if (index == tabs.Count)
                {
                    index = 0;
                }

                SoundManager.PlaySound("UI-ButtonUp");
                SelectTab(tabs[index].key);
            }

            public partial class Tab : UIElementBase
            {
                Tabs tabs;
                SideColors sideColor;

                public string key { get; private set; }

                ThreeSlice threeSlice, sideTab;
                UISprite spriteIcon;
                public UILabel Label { get; private set; }

                /// <summary>
                /// Recomputed in each Update from the owner's current key; SetSelectedInstantly
                /// sets it early so that the update does not fire the action a second time.
                /// </summary>
                bool selected;

                /// <summary>
                /// width eases between the two target widths as lerp goes from 0 (closed) to 1
                /// (open).
                /// </summary>
                float width = 1;
                float lerp;

                /// <summary>
                /// Top runs from 40 up to the shared open width; Side runs from 30 to 38.
                /// </summary>
                float minTargetWidth;
                float maxTargetWidth;

                Action action;

                /// <summary>
                /// pressableElement is the clickable area; on Top it is 10 px narrower than the
                /// tab, matching the overlap with the next tab. scissorLabelElement clips the label
                /// while the tab widens.
                /// </summary>
                UIElementBase pressableElement;
                UIElementBase scissorLabelElement;
                UIFeature_Pressable pressable;

                /// <summary>
                /// Custom icons keep their own colours and are never tinted.
                /// </summary>
                bool customSprite;

                /// <summary>
                /// Top tabs sit above the strip and open to show their label when selected; side
                /// tabs stack down its left edge and grow leftwards. The icon is from "UI/Icons"
                /// unless a custom sprite is given.
                /// </summary>
                public Tab(Tabs tabs, string key, string icon, string label, Action action, SideColors color, NewSprite customIcon)
                    : base(tabs, false)
                {
                    this.tabs = tabs;
                    this.key = key;
                    this.action = action;
                    sideColor = color;
                    customSprite = customIcon != null;

                    Point iconOffset;
                    if (tabs.Style == Styles.Top)
                    {
                        // A Top tab starts closed at 40 px with a maximum of 40 too, until the
                        // first UpdateTabSize gives it the shared open width. Its Y is minus the
                        // sprite height, so it sits above the strip's origin.
                        minTargetWidth = maxTargetWidth = width = 40;
                        threeSlice = new ThreeSlice(this, "UI/Tabs", "top_unselected", Point.Zero, 40);
                        Offset = new Rectangle(0, -threeSlice.Offset.Height, 40, threeSlice.Offset.Height);
                        pressableElement = new UIEmpty(this, new Rectangle(0, 0, 30, Offset.Height));
                        // The label shows on the selected tab only, clipped while the tab opens.
                        scissorLabelElement = new UIEmpty(this, new Rectangle(0, 0, 35, Offset.Height)) { ScissorChildren = true };
                        if (label != null)
                            Label = new UILabel(scissorLabelElement, label, new Rectangle(30, 0, 0, Offset.Height), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Middle, 1, UILabel.WriteStyles.Instant, TextStyleEnum.ButtonText);
                        iconOffset = new Point(7, 4);
                    }
                    else
                    {
                        minTargetWidth = width = 30;
                        maxTargetWidth = 38;
                        // Starts with the unselected sprite of its colour, index 1 in
                        // SideTabSprites.
                        sideTab = new ThreeSlice(this, "UI/Tabs", SideTabSprites[color][1], Point.Zero, 30);
                        Offset = new Rectangle(0, 0, 30, sideTab.Offset.Height);
                        HAlign = HAligns.Right;
                        pressableElement = new UIEmpty(this, new Rectangle(0, 0, 30, Offset.Height));
                        iconOffset = new Point(9, 8);
                    }
                    originalOffset = Offset;

                    if (customIcon != null)
                        spriteIcon = new UISprite(this, customIcon.SpriteGroup, customIcon.SpriteFrame != null ? customIcon.SpriteFrame.Name : null, iconOffset);
                    else if (!string.IsNullOrEmpty(icon))
                        spriteIcon = new UISprite(this, "UI/Icons", icon, iconOffset);

                    // The clickable area binds no input action; its Clicked handler selects this
                    // tab's key through the owner.
                    pressable = pressableElement.AddFeature(new UIFeature_Pressable(pressableElement, UIManagerBase.Actions.None)) as UIFeature_Pressable;
                    pressable.Clicked += () => tabs.SelectTab(key);
                }

                /// <summary>
                /// Jumps the open/close progress. SelectPanelOrTab sets 1 on the old tab and 0 on
                /// the new one, so the old tab closes from fully open and the new one opens from
                /// closed; the first tab added gets 1 so that it starts open.
                /// </summary>
                public void SetLerp(float lerp)
                {
                    this.lerp = lerp;
                }

                /// <summary>
                /// Runs the action without changing the selection or the animation.
                /// </summary>
                public void InvokeSelectedAction()
                {
                    if (action != null)
                    {
                        action();
                    }
                }

                /// <summary>
                /// Marks the tab selected and runs its action in the same call, before the next
                /// Update.
                /// </summary>
                public void SetSelectedInstantly()
                {
                    selected = true;
                    if (action != null)
                    {
                        action();
                    }
                }

                protected override void Update()
                {
                    // Does nothing once the tab is queued for destruction, e.g. after Clear.
                    if (ReadyToDestroy)
                    {
                        return;
                    }

                    bool wasSelected = selected;
                    selected = tabs.tabbedPanels.currentPanel == key;

                    if (scissorLabelElement != null)
                    {
                        scissorLabelElement.Visible = selected;
                    }

                    // The action fires only on the change from unselected to selected and only
                    // under OnUpdate. The first tab from AddTabWithoutPanel starts unselected, so
                    // its action runs on its first update.
                    if (wasSelected == false && selected == true)
                    {
                        if (tabs.tabbedPanels.RunAction == RunActions.OnUpdate)
                        {
                            if (action != null)
                            {
                                action();
                            }
                        }
                    }

                    // The selected tab cannot be clicked again.
                    pressable.Enabled = !selected;

                    if (spriteIcon != null)
                    {
                        if (tabs.Style == Styles.Top)
                        {
                            // A Top icon sits 1 px down when selected, 3 when pressed and 2 when
                            // idle, giving a press-down effect. Built-in icons turn to the base
                            // text colour when selected and a fixed brown otherwise.
                            spriteIcon.Offset.Y = spriteIcon.OriginalOffset.Y + 1;
                            if (customSprite == false)
                            {
                                spriteIcon.SetColor(selected ? TextStyleManager.GetColor(TextStyleManager.SpecialColors.Base) : new Color(143, 63, 23));
                            }
                        }
                        else
                        {
                            if (customSprite == false)
                            {
                                // Index 0 of the colour pair is the selected tint and index 1 the
                                // unselected tint.
                                spriteIcon.SetColor(SideTabColors[sideColor][selected ? 0 : 1]);
                            }
                        }
                    }

                    if (selected == true)
                    {
                        if (threeSlice != null)
                        {
                            threeSlice.SetSprite("top_selected");
                        }

                        if (sideTab != null)
                        {
                            sideTab.SetSprite(SideTabSprites[sideColor][0]);
                        }

                        if (threeSlice != null)
                        {
                            threeSlice.Offset.Y = 0;
                        }
                    }
                    else
                    {
                        if (threeSlice != null)
                        {
                            threeSlice.Offset.Y = 0;
                        }

                        // While pressed, a Top tab shows its pressed sprite, but a Side tab keeps
                        // its unselected sprite and only narrows by 2 px in UpdateTabSize.
                        if (pressable.State == UIFeature_Pressable.States.Pressed)
                        {
                            if (threeSlice != null)
                            {
                                threeSlice.SetSprite("top_pressed");
                            }

                            if (sideTab != null)
                            {
                                sideTab.SetSprite(SideTabSprites[sideColor][1]);
                            }

                            if (spriteIcon != null && tabs.Style == Styles.Top)
                            {
                                spriteIcon.Offset.Y = spriteIcon.OriginalOffset.Y + 3;
                            }
                        }
                        else
                        {
                            if (threeSlice != null)
                            {
                                threeSlice.SetSprite("top_unselected");
                            }

                            if (sideTab != null)
                            {
                                sideTab.SetSprite(SideTabSprites[sideColor][1]);
                            }

                            if (spriteIcon != null && tabs.Style == Styles.Top)
                            {
                                spriteIcon.Offset.Y = spriteIcon.OriginalOffset.Y + 2;
                            }
                        }
                    }
                }

                public void UpdateTabSize(int? maxSize, int thisTabId, int currentTabId) //thisTabId <= currentTabId means done selecting
                {
                    // Tabs other than the current and the previous snap closed; those two move 0.1
                    // per update toward open or closed, so a full change takes ten updates, e.g.
                    // 0.3 becomes 0.4 for the current tab.
                    if (key != tabs.tabbedPanels.currentPanel && key != tabs.tabbedPanels.previousPanel)
                    {
                        lerp = 0;
                    }
                    else
                    {
                        lerp = MathHelper.Clamp(lerp + (tabs.tabbedPanels.currentPanel == key ? .1f : -.1f), 0, 1);
                    }

                    switch (tabs.Style)
                    {
                        case Styles.Top:
                            if (maxSize != null)
                            {
                                maxTargetWidth = maxSize.Value;
                            }

                            // Example: a shared open width of 100 at lerp 0.5 gives a SmoothStep
                            // of 70, so the tab is 70 px, its clickable area 60 px and its label
                            // clip 65 px.
                            width = MathHelper.SmoothStep(minTargetWidth, maxTargetWidth, lerp);
                            Offset.Width = (int)Math.Round(width);
                            threeSlice.Offset.Width = Offset.Width;

                            pressableElement.Offset.Width = Offset.Width - 10;
                            scissorLabelElement.Offset.Width = Offset.Width - 5;
                            break;
                        case Styles.Side:
                            if (selected)
                            {
                                // The selected Side tab uses a back ease-out, which overshoots
                                // past 38 before it settles; a closing tab eases back with
                                // SmoothStep. Pressing takes 2 px off whichever width applies.
                                width = (float)PennerDoubleAnimation.BackEaseOut(lerp, minTargetWidth, maxTargetWidth - minTargetWidth, 1.0);
                            }
                            else
                            {
                                width = MathHelper.SmoothStep(minTargetWidth, maxTargetWidth, lerp);
                            }
                            if (pressable.State == UIFeature_Pressable.States.Pressed)
                            {
                                width -= 2;
                            }
                            Offset.Width = (int)Math.Round(width);
                            sideTab.Offset.Width = Offset.Width;
                            pressableElement.Offset.Width = Offset.Width;
                            break;
                    }

                    if (spriteIcon != null)
                    {
                        if (tabs.Style == Styles.Top)
                        {
                            // Top icons on tabs up to the current one stay at X 7. Tabs after it
                            // shift to 12 when closed and ease back to 7 as they open.
                            if (thisTabId <= currentTabId)
                            {
                                spriteIcon.Offset.X = 7;
                            }
                            else
                            {
                                spriteIcon.Offset.X = (int)Math.Round(MathHelper.SmoothStep(7, 12, 1 - lerp));
                            }
                        }
                        else
                        {
                            // Side icons move from X 9 toward 15 as the tab opens, overshooting
                            // when selected; the int cast truncates the eased value.
                            int value = (selected) ? (int)PennerDoubleAnimation.BackEaseOut(lerp, 9, 6, 1) : (int)MathHelper.SmoothStep(9, 15, lerp);
                            spriteIcon.Offset.X = value;
                        }
                    }
                }
            }

            /// <summary>
            /// Each colour maps to its selected sprite at index 0 and its unselected sprite at
            /// index 1. There is an entry for each of the seven SideColors values, so the lookups
            /// in Tab cannot miss.
            /// </summary>
            private static readonly Dictionary<SideColors, string[]> SideTabSprites = new Dictionary<SideColors, string[]>()
            {
                { SideColors.Green, new string[] {"side_green_selected", "side_green_unselected"} },
                { SideColors.Blue, new string[] {"side_blue_selected", "side_blue_unselected"} },
                { SideColors.Red, new string[] {"side_red_selected", "side_red_unselected"} },
                { SideColors.White, new string[] {"side_white_selected", "side_white_unselected"} },
                { SideColors.Purple, new string[] {"side_purple_selected", "side_purple_unselected"} },
                { SideColors.Orange, new string[] {"side_orange_selected", "side_orange_unselected"} },
                { SideColors.Yellow, new string[] {"side_yellow_selected", "side_yellow_unselected"} },
            };

            /// <summary>
            /// Icon tints for Side tabs, using the same selected/unselected index order as
            /// SideTabSprites.
            /// </summary>
            private static readonly Dictionary<SideColors, Color[]> SideTabColors = new Dictionary<SideColors, Color[]>()
            {
                { SideColors.Green, new Color[] { new Color(196, 235, 186), new Color(120, 180, 54) } },
                { SideColors.Blue, new Color[] { new Color(186, 235, 227), new Color(68, 139, 219) } },
                { SideColors.Red, new Color[] { new Color(235, 191, 186), new Color(320, 81, 81) } },
                { SideColors.White, new Color[] { new Color(251, 255, 255), new Color(193, 237, 247) } },
                { SideColors.Purple, new Color[] { new Color(210, 171, 220), new Color(182, 117, 198) } },
                { SideColors.Orange, new Color[] { new Color(252, 193, 114), new Color(255, 127, 39) } },
                { SideColors.Yellow, new Color[] { new Color(255, 239, 191), new Color(254, 207, 67) } }
            };
        }

        public enum SideColors { Green, Blue, Red, White, Purple, Orange, Yellow }

        /// <summary>
        /// Uses the same keys as the tabs. New panels are children of panelBase, while a passed-in
        /// existing panel is stored as given.
        /// </summary>
        Dictionary<string, UIElementBase> panels;

        Tabs tabs;
        /// <summary>
        /// Holds the created panels, 1 px above this element's top.
        /// </summary>
        UIElementBase panelBase;

        /// <summary>
        /// Takes the parent's full size at the offset shifted 1 px right; inside a nine-slice it
        /// then moves left by the nine-slice's padding.
        /// </summary>
        public TabbedPanels(UIElementBase parent, Point offset, Styles tabStyle, Point? tabsOffset = null)
            : base(parent, new Rectangle(offset + new Point(1, 0), new Point(parent.Offset.Width, parent.Offset.Height)))
        {
            panels = new Dictionary<string, UIElementBase>();

            panelBase = new UIEmpty(this, new Rectangle(0, -1, 0, 0));

            tabs = new Tabs(this, this, tabStyle, tabsOffset != null ? tabsOffset.Value : Point.Zero);

            if (parent is UINineSlice)
            {
                Offset.X -= (parent as UINineSlice).Padding;
            }
        }

        /// <summary>
        /// The label text comes from TextManager.Get(labelKey). A duplicate key makes
        /// Dictionary.Add throw before any tab is created.
        /// </summary>
        public UIElementBase AddPanel(string key, string icon, string labelKey, UIElementBase existingPanel = null, int newPanelOffsetX = 0, int newPanelOffsetY = 0, bool bringTabsToTop = true, SideColors color = SideColors.Green)
        {
            UIElementBase panel;

            if (existingPanel == null)
            {
                panel = new UIElementBase(panelBase, new Rectangle(newPanelOffsetX, newPanelOffsetY, Offset.Width, Offset.Height));
            }
            else
            {
                panel = existingPanel;
            }

            panels.Add(key, panel);

            Tabs.Tab tab = tabs.Add(key, icon, TextManager.Get(labelKey), null, color);

            if (bringTabsToTop == true)
            {
                Parent.BringChildToTop(tabs);
            }

            // Every panel after the first starts hidden and disabled; the first is selected at
            // once and its tab starts fully open.
            if (panels.Count > 1)
            {
                panel.Disabled = UIElementBase.DisabledValues.CompleteHide;
                panel.Visible = false;
            }

            if (panels.Count == 1)
            {
                SelectPanelOrTab(key);
                tab.SetLerp(1);
            }

            return panel;
        }

        /// <summary>
        /// The tab has an action but no panel. The first tab added becomes current directly,
        /// without SelectPanelOrTab, so no ChangeTab, sound or previous key is involved. Keys here
        /// are not checked for duplicates.
        /// </summary>
        public Tabs.Tab AddTabWithoutPanel(string key, string icon, string label, Action action = null, SideColors color = SideColors.Green, NewSprite customIcon = null)
        {
            Tabs.Tab tab = tabs.Add(key, icon, label, action, color, customIcon);

            if (tabs.tabs.Count == 1)
            {
                currentPanel = key;
                // Its action then runs on update, whatever mode the last selection used.
                RunAction = RunActions.OnUpdate;
                tab.SetLerp(1);
            }

            return tab;
        }

        public void SendTabsBehindPanels()
        {
            tabs.Parent.SendChildToBack(tabs);
        }

        public void AnimateTabs()
        {
            tabs.Animate();
        }

        /// <summary>
        /// Removes only the tabs; the panels dictionary and the current and previous keys keep
        /// their values.
        /// </summary>
        public void Clear()
        {
            tabs.Clear();
        }

        /// <summary>
        /// Needs the current key to match a tab, since an index of -1 makes the list indexer throw.
        /// </summary>
        public void InvokeSelectedAction()
        {
            tabs.tabs[CurrentPanelId].InvokeSelectedAction();
        }

        public void SelectPanelOrTab(string key, bool andAnimateDrop = false, bool onlyIfDifferent = false, RunActions runAction = RunActions.OnUpdate)
        {
            // Selecting the current key again changes nothing: there is no reorder, no RunAction
            // change and no ChangeTab.
            if (currentPanel == key)
            {
                return;
            }

            previousPanel = currentPanel;
            currentPanel = key;
            RunAction = runAction;

            if (runAction == RunActions.Immediately)
            {
                foreach (Tabs.Tab tab in tabs.tabs)
                {
                    if (tab.key == currentPanel)
                    {
                        tab.SetSelectedInstantly();
                    }
                }
            }

            // Tabs before the current one are raised in list order and the rest are sent back in
            // order, then the current one is raised. Five tabs with index 2 current end up back to
            // front as 4, 3, 0, 1, 2, so each tab nearer the selected one draws over its farther
            // neighbour.
            bool toggle = false;

            foreach (Tabs.Tab tab in tabs.tabs)
            {
                if (tab.key == previousPanel)
                {
                    tab.SetLerp(1);
                }
                if (tab.key == currentPanel)
                {
                    tab.SetLerp(0);
                    toggle = true;
                }

                if (toggle == true)
                {
                    tabs.SendChildToBack(tab);
                }
                else
                {
                    tabs.BringChildToTop(tab);
                }
            }

            foreach (var tab in tabs.tabs)
            {
                if (tab.key == currentPanel)
                {
                    tabs.BringChildToTop(tab);
                }
            }

            // Every panel is hidden first, so a key with no panel leaves all of them hidden.
            foreach (var panel in panels)
            {
                panel.Value.Visible = false;
                panel.Value.Disabled = UIElementBase.DisabledValues.CompleteHide;
            }

            foreach (var panel in panels)
            {
                if (panel.Key == key)
                {
                    panel.Value.Visible = true;
                    panel.Value.Disabled = UIElementBase.DisabledValues.Enabled;
                    if (andAnimateDrop == false)
                    {
                        break;
                    }
                    panel.Value.AnimateIn(UIElementBase.AnimationTypes.Drop, 2f, 1f);
                    break;
                }
            }

            // Side-style tabbed panels nested directly inside the newly shown panel replay their
            // tab bounce.
            if (panels.ContainsKey(currentPanel))
            {
                foreach (UIElementBase panel in panels[currentPanel].children)
                {
                    if (panel is TabbedPanels)
                    {
                        var panelToCast = panel as TabbedPanels;
                        if (panelToCast.tabs.Style == Styles.Side)
                        {
                            panelToCast.tabs.Animate();
                        }
                    }
                }
            }

            // Only for Top strips with an earlier selection: focus moves to the item closest to
            // (360, 0) and a slide sound plays, so the very first selection stays silent.
            if (tabs.Style == Styles.Top && previousPanel != null && previousPanel != currentPanel)
            {
                Root.SelectItemClosestTo(new Point(360, 0));
                SoundManager.Play("UI_Tab_Slide");
            }
            if (ChangeTab != null)
            {
                ChangeTab();
            }
        }

        /// <summary>
        /// An index at or past the end is ignored; a negative index reaches the list indexer and
        /// throws.
        /// </summary>
        public void SelectPanelOrTab(int index, bool andAnimateDrop = false, bool onlyIfDifferent = false, RunActions runAction = RunActions.OnUpdate)
        {
            if (index < tabs.tabs.Count)
            {
                SelectPanelOrTab(tabs.tabs[index].key, andAnimateDrop, onlyIfDifferent, runAction);
            }
        }

        /// <summary>
        /// Throws for an index outside the tab list.
        /// </summary>
        public string GetKey(int index)
        {
            return tabs.tabs[index].key;
        }
    }
}
