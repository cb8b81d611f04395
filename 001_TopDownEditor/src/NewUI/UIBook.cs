/*
 * A two-page book widget. UIBook keeps an ordered list of BookPage children and tracks the open
 * spread through CurrentLeftPageId, where even page ids sit on the left and odd ids on the right.
 * Input actions, page turn buttons, scrolling and gradual flicks toward a target page all go
 * through TurnPage. TurnPage moves the spread by two, enables only the two pages on it, raises
 * TurnedPage and plays a sound at a limited rate. Every frame, even while disabled, each BookPage
 * eases its own turn value toward 0 or 1 from its id and the current spread, and sets its offset,
 * width and shadow from that value. BookTab elements stack down the book's outer edge and keep one
 * tab active at a time, reporting changes back to the book.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
    /// <summary>
    /// Reports the book as scrollable content Pages.Count wide with a viewport two pages wide, so
    /// generic scroll code can drive page turns through Scroll, SetScroll and FailedScroll.
    /// </summary>
    class UIBook : UIElementBase, IUIScrollable
    {
        /// <summary>
        /// Moves toward CurrentLeftPageId by 15% of the remaining gap on each Update and is exposed
        /// as ScrollPosition.X. SnapToPage sets it directly.
        /// </summary>
        float lerpPages = 0;
        /// <summary>
        /// Counts Update calls since the last turn sound. TurnPage only plays the sound when this
        /// is above 5, so a flick at frequency 3 sounds on about every other turn.
        /// </summary>
        int framesSinceTurnSound = 0;
        public bool PageNumbers { get; set; }
        public List<BookPage> Pages { get; private set; }
        public int CurrentLeftPageId { get; set; }
        /// <summary>
        /// Indexes Pages directly, so it throws when the list is empty or CurrentLeftPageId is past
        /// the end.
        /// </summary>
        public BookPage CurrentLeftPage { get { return Pages[CurrentLeftPageId]; } }
        public int SpineOffset { get; private set; }
        ScrollBar scrollBar;
        List<BookTab> tabs;
        public List<BookTab> Tabs { get { return tabs; } }
        int currentTab = 0;
        public int CurrentTab { get { return currentTab;  } }
        public string PageSprite { get; private set; }
        /// <summary>
        /// Holds the target of a gradual turn. While it is set, Update turns one spread every
        /// flickPageFrameFrequency frames until the target is on the open spread, then clears it.
        /// </summary>
        BookPage flickToPage;
        int flickPageFrameFrequency = 7;
        public bool FlickingToPage { get { return flickToPage != null; } }
        public Point ContentSize { get { return new Point(Pages.Count, 1); } }
        public Vector2 ScrollPosition { get { return new Vector2(lerpPages, 0); } }
        public Point ViewPortSize { get { return new Point(2, 1); } }
        /// <summary>
        /// Each full 2 of X turns one spread and any remainder under 2 is dropped. A positive
        /// amount turns back toward lower ids, so X = 5 makes two left turns and X = 1.5 does
        /// nothing.
        /// </summary>
        public void Scroll(Vector2 amount, bool snap = false)
        {
            if (amount.X > 0)
            {
                while (amount.X >= 2)
                {
                    amount.X -= 2;
                    TurnLeftPage(true);
                }
            }
            else 
            {
                while (amount.X <= -2)
                {
                    amount.X += 2;
                    TurnRightPage(true);
                }
            }
        }
        /// <summary>
        /// Rounds the clamped X to a page index and starts a flick toward it. With 10 pages, X =
        /// 4.6 becomes page 5, so turning stops once the spread is 4/5. TurnedPage fires at once,
        /// before the flick has finished.
        /// </summary>
        public void SetScroll(Vector2 value, bool snap = false)
        {
            value.X = (float)Math.Round(MathHelper.Clamp(value.X, 0, Pages.Count - 1));
            TurnToPage(Pages[(int)value.X], 3);
            if (TurnedPage != null) TurnedPage(true);
        }
        public event Action<bool> TurnedPage;
        /// <summary>
        /// A horizontal direction becomes a page turn and returns true even if TurnPage refuses the
        /// turn at the end of the book. A zero X returns false.
        /// </summary>
        public override bool FailedScroll(Point direction)
        {
            if (direction.X > 0)
            {
                TurnRightPage(true);
                return true;
            }
            else if (direction.X < 0) 
            {
                TurnLeftPage(true);
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Builds the cover from two copies of one sprite. The second is shifted right by one pixel
        /// less than the first's width and mirrored, so the halves overlap by a pixel at the spine.
        /// The group actions cycle tabs, while the prev and next actions turn pages and update
        /// tabs.
        /// </summary>
        public UIBook(UIElementBase parent, Rectangle offset, string backSpriteGroup, string backSpriteName, string pageSpriteName, Point backSpriteOffset) : base(parent, offset)
        {
            Pages = new List<BookPage>();
            tabs = new List<BookTab>();
            var backSprite = new UISprite(this, backSpriteGroup, backSpriteName, backSpriteOffset);
            var backSpriteR = new UISprite(this, backSpriteGroup, backSpriteName, backSpriteOffset + new Point(backSprite.Offset.Width - 1, 0));
            backSpriteR.SpriteEffect = SpriteEffects.FlipHorizontally;
            SpineOffset = 14;
            PageSprite = pageSpriteName;
            (AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.UIPrevGroup) as UIFeature_Pressable) as UIFeature_Pressable).DownClicked += PrevTab;
            (AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.UIPrev) as UIFeature_Pressable) as UIFeature_Pressable).DownClicked += () =>
            {
                TurnLeftPage(true);
            };
            (AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.UINextGroup) as UIFeature_Pressable) as UIFeature_Pressable).DownClicked += NextTab;
            (AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.UINext) as UIFeature_Pressable) as UIFeature_Pressable).DownClicked += () =>
            {
                TurnRightPage(true);
            };
        }
        /// <summary>
        /// The upper bound keeps a full spread where possible: 6 pages allow at most 4, and 7 pages
        /// allow 6, where the last page shows alone. Setting lerpPages and snapping every page
        /// skips the turn animation entirely.
        /// </summary>
        public void SnapToPage(int leftPageId)
        {
            leftPageId = MathHelper.Clamp(leftPageId, 0, Pages.Count % 2 == 0 ? Pages.Count - 2 : Pages.Count - 1);
            CurrentLeftPageId = leftPageId;
            if (TurnedPage != null) TurnedPage(true);
            lerpPages = leftPageId;
            foreach (var page in Pages)
                page.UpdateTurnAnimation(true);
            SetPageVisibility(null);
            Root.SelectItemClosestToCursor();
        }
        /// <summary>
        /// First resyncs currentTab from the first tab reporting Active, so tab clicks are
        /// respected. It then advances with wraparound, so with 3 tabs, index 2 goes to 0.
        /// SetTab(int, bool) matches by Id, not by list position.
        /// </summary>
        void NextTab()
        {
            if (tabs == null || tabs.Count == 0) return;
            for (int i = 0; i < tabs.Count; i++)
            {
                if (tabs[i].Active)
                {
                    currentTab = i;
                    break;
                }
            }
            if (currentTab >= tabs.Count - 1) currentTab = 0;
            else currentTab++;
            tabs[currentTab].Clicked();
            SetTab(currentTab, true);
        }
        /// <summary>
        /// Mirror of NextTab: it moves back one tab and wraps from 0 to the last tab.
        /// </summary>
        void PrevTab()
        {
            if (tabs == null || tabs.Count == 0) return;
            for (int i = 0; i < tabs.Count; i++)
            {
                if (tabs[i].Active)
                {
                    currentTab = i;
                    break;
                }
            }
            if (currentTab <= 0) currentTab = tabs.Count - 1;
            else currentTab--;
            tabs[currentTab].Clicked();
            SetTab(currentTab, true);
        }
        /// <summary>
        /// Tabs stack downward from y = 16, each one placed below the summed heights of the earlier
        /// tabs. Two tabs of height 20 put the third at 56. Right alignment with x at minus the
        /// book width plus one pins them to the book's outer edge.
        /// </summary>
        public BookTab AddTab(string spriteGroup, string spriteName, int id = -1)
        {
            var offset = 16;
            foreach (var page in tabs)
            {
                offset += page.Offset.Height;
            }
            var tab = new BookTab(this, new Point(-Offset.Width + 1, offset), spriteGroup, spriteName, id) { HAlign = HAligns.Right };
            tabs.Add(tab);
            return tab;
        }
        /// <summary>
        /// Looks for the first tab whose Id equals the argument and activates it through
        /// BookTab.SetTab, which calls back into SetTab(BookTab) to unset the others. If no Id
        /// matches, nothing changes.
        /// </summary>
        public void SetTab(int id, bool force)
        {
            for (int i = 0; i < tabs.Count; i++)
            {
                if (tabs[i].Id == id)
                {
                    currentTab = i;
                    tabs[i].SetTab(true);
                    return;
                }
            }
        }
        /// <summary>
        /// Unsets every tab except the given one and records its index. The given tab's own state
        /// is left to the caller.
        /// </summary>
        public void SetTab(BookTab tab, bool force)
        {
            for (int i = 0; i < tabs.Count; i++)
            {
                if (tabs[i] != tab) tabs[i].UnsetTab();
                else currentTab = i;
            }
        }
        /// <summary>
        /// The page id is the current count, so ids match list positions and parity decides the
        /// side. The page starts hidden, and the visibility refresh shows and enables it only if it
        /// falls on the open spread.
        /// </summary>
        public BookPage AddPage(BookPage page)
        {
            page.Offset.Width = Offset.Width / 2;
            page.Offset.Height = Offset.Height;
            page.SetPageId(Pages.Count);
            Pages.Add(page);
            page.Visible = false;
            SetPageVisibility(null);
            return page;
        }

        protected override void OnOpenB()
        {
            Disabled = DisabledValues.None;
        }

        /// <summary>
        /// A selected element whose parent is disabled lies on a page off the spread, so selection
        /// moves to the nearest element still reachable.
        /// </summary>
        protected override void Update()
        {
            framesSinceTurnSound++;
            if (Root.SelectedElement != null && Root.SelectedElement.Parent.Disabled != DisabledValues.None)
            {
                Root.SelectItemClosestTo(Root.SelectedElement.Position.Center);
            }
            // Flick turns pass false, so tabs are not updated on each intermediate spread.
            if (FlickingToPage && Root.Frames % flickPageFrameFrequency == 0)
            {
                if (flickToPage.PageId < CurrentLeftPageId)
                    TurnLeftPage(false);
                else if (flickToPage.PageId > CurrentLeftPageId + 1)
                    TurnRightPage(false);
                else flickToPage = null;
                
            }
            // Going from 0 toward 2 gives 0.3, then 0.555, and so on, getting closer without ever
            // quite arriving.
            lerpPages += (CurrentLeftPageId - lerpPages) * 0.15f;
            // A left page stays drawn until it has slid fully out or the next left page (i + 2)
            // has fully settled over it. A right page stays drawn until it has fully flipped, and
            // only once the right page two before it has started turning away. The first and last
            // pairs keep the visibility set elsewhere.
            var visiblePages = 0;
            for (int i = 0; i < Pages.Count; i++)
            {
                if (Pages[i].Side == BookPage.Sides.Left)
                {
                    if (i < Pages.Count - 2)
                        Pages[i].Visible = Pages[i].Lerp < 1f && Pages[i + 2].Lerp > 0f;
                }
                else
                {
                    if (i >= 2)
                        Pages[i].Visible = Pages[i].Lerp < 1f && Pages[i - 2].Lerp > 0f;
                }
                if (Pages[i].Visible)
                    visiblePages++;
            }
        }
        /// <summary>
        /// Turning the current left page means going back. TurnPage refuses this at spread 0.
        /// </summary>
        public void TurnLeftPage(bool andSetTabs)
        {
            TurnPage(Pages[CurrentLeftPageId], andSetTabs);
        }
        public void TurnRightPage(bool andSetTabs)
        {
            // The right page is CurrentLeftPageId + 1. If the last spread has no right page
            // there is nothing further to turn.
            if (CurrentLeftPageId + 1 >= Pages.Count) return;
            TurnPage(Pages[CurrentLeftPageId + 1], andSetTabs);
        }
        /// <summary>
        /// Only the page's side matters, not its position. A right page moves forward only while
        /// CurrentLeftPageId &lt; Count - 2, and a left page moves back only while it is &gt; 0.
        /// With 7 pages at spread 4, a forward turn reaches 6, and from 6 it returns false with no
        /// side effects.
        /// </summary>
        public bool TurnPage(BookPage page, bool andUpdateTabs)
        {
            var side = page.Side;
            if ((side == BookPage.Sides.Right && CurrentLeftPageId < Pages.Count - 2) || (side == BookPage.Sides.Left && CurrentLeftPageId > 0))
            {
                CurrentLeftPageId += side == BookPage.Sides.Right ? 2 : -2;
                SetPageVisibility(page);
                if (TurnedPage != null) TurnedPage(andUpdateTabs);
                if (framesSinceTurnSound > 5)
                {
                    SoundManager.Play("RecipeBook-Turn");
                    framesSinceTurnSound = 0;
                }
                Root.SelectItemClosestToCursor();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only stores the target; Update does the turning. Because Update takes the frame count
        /// modulo frameFrequency, 0 throws DivideByZeroException.
        /// </summary>
        public void TurnToPage(BookPage page, int frameFrequency = 3)
        {
            flickPageFrameFrequency = frameFrequency;
            flickToPage = page;
        }
        /// <summary>
        /// The two spread pages are enabled and shown. All others are disabled but not hidden here,
        /// because Update hides them once their animation finishes.
        /// </summary>
        void SetPageVisibility(BookPage justTurned)
        {
            foreach (var page in Pages)
            {
                if (page.PageId == CurrentLeftPageId || page.PageId == CurrentLeftPageId + 1)
                {
                    page.Disabled = UIElementBase.DisabledValues.None;
                    page.Visible = true;
                }
                else page.Disabled = UIElementBase.DisabledValues.All;
            }
            // The page that sweeps over the spread must draw on top. On a forward turn that is the
            // turned right page; on a backward turn it is the new right page.
            if (justTurned != null)
            {
                if (justTurned.Side == BookPage.Sides.Right)
                    justTurned.Parent.BringChildToTop(justTurned);
                else
                    foreach (var page in Pages)
                    {
                        if (page.PageId == CurrentLeftPageId + 1)
                        {
                            page.Parent.BringChildToTop(page);
                            break;
                        }
                    }
                // Advances each page's animation by one step so new positions apply at once.
                foreach (var page in Pages)
                {

                    page.UpdateTurnAnimation(false);
                    page.UpdatePosition();

                }
            }
        }
        public void CloseBookRoot()
        {
            Manager.RequestCloseRoot();
        }
    }

    /// <summary>
    /// A selectable tab that swaps between a normal sprite and one with the "_active" suffix in the
    /// same group.
    /// </summary>
    class BookTab : UIElementBase
    {
        UIBook book;
        UISprite sprite;
        public int Id;
        /// <summary>
        /// Set by SetTab and cleared by UnsetTab. The early returns on this flag make both calls
        /// repeatable without repeated effects.
        /// </summary>
        bool active;
        string spriteGroup;
        string spriteName;
        string spriteNameActive;
        UIFeature_Pressable pressable;
        public bool Active { get { return active; } }
        public BookTab(UIBook book, Point offset, string spriteGroup, string spriteName, int id = -1) : base(book, new Rectangle(offset, Point.Zero))
        {
            sprite = new UISprite(this, spriteGroup, spriteName) { HAlign = HAligns.Right };
            Offset.Width = sprite.Sprite.SpriteFrame.SourceSize.X;
            Offset.Height = sprite.Sprite.SpriteFrame.SourceSize.Y;
            this.book = book;
            this.spriteGroup = spriteGroup;
            this.spriteName = spriteName;
            this.spriteNameActive = spriteName + "_active";
            Id = id;
            pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Confirm, null, UIFeature_Pressable.MouseClicks.Release, UIFeature_Pressable.ActiveModes.Select) as UIFeature_Pressable) as UIFeature_Pressable;
            pressable.Clicked += Clicked;
        }

        /// <summary>
        /// Nudges the sprite by press state: an active tab sits at 0 when idle and 1 otherwise, and
        /// an inactive tab sits at 2 when idle and 0 otherwise.
        /// </summary>
        protected override void Update()
        {
            if (active)
                sprite.Offset.X = pressable.State == UIFeature_Pressable.States.Idle ? 0 : 1;
            else
                sprite.Offset.X = pressable.State == UIFeature_Pressable.States.Idle ? 2 : 0;
        }

        /// <summary>
        /// Unsets every tab, including this one, before SetTab re-activates it and notifies the
        /// book. Reversing the order would leave no tab active.
        /// </summary>
        public void Clicked()
        {
            Activate();
            foreach (var tab in book.Tabs)
                tab.UnsetTab();
            SetTab(false);
        }
        /// <summary>
        /// The sprite swap and animation run only when the active frame is not already showing.
        /// Notifying the book happens only on the inactive-to-active transition.
        /// </summary>
        public void SetTab(bool force, bool andSprite = true)
        {
            if (andSprite)
            if (sprite.Sprite.SpriteFrame.Name != spriteNameActive)
            {
                sprite.SetSprite(spriteGroup, spriteNameActive);
                sprite.AnimateIn(AnimationTypes.FlyBack, 1f, -0.75f);
            }
            if (active) return;
            active = true;
            book.SetTab(this, force);
        }
        /// <summary>
        /// Restores the normal sprite with a slower fly-back than activation uses.
        /// </summary>
        public void UnsetTab()
        {
            if (!active) return;
            active = false;
            sprite.SetSprite(spriteGroup, spriteName);
            sprite.AnimateIn(AnimationTypes.FlyBack, 1.5f, -0.33f);
            UpdatePosition();
        }
    }

    class BookPage : UIElementBase
    {
        UIButton turnButton;
        /// <summary>
        /// Even ids are left pages and odd ids are right pages, so None is never returned.
        /// </summary>
        public Sides Side { get { if (PageId % 2 == 0) return Sides.Left; else return Sides.Right; } }
        /// <summary>
        /// Turn progress from 0 to 1. For a left page, 1 means slid out past the spine as a page
        /// not yet reached. For a right page, 1 means flipped over as a page already passed.
        /// </summary>
        float lerpTurn;
        /// <summary>
        /// Only left pages use this; it animates the width of the current left page.
        /// </summary>
        float lerpTurnWidth;
        public int PageId { get; private set; }
        public UIBook Book { get; private set; }
        string pageSpriteGroup;
        string pageSprite;
        UISprite spritePage;
        UISprite spriteTurnShadow;
        public float Lerp { get { return lerpTurn; } }
        public enum Sides { None, Left, Right }
        /// <summary>
        /// The constructor does not add the page to Book.Pages, so AddPage must follow.
        /// </summary>
        public BookPage(UIBook book, string pageSpriteGroup, string pageSprite) : base(book, new Rectangle(0, 0, book.Offset.Width / 2, book.Offset.Height))
        {
            Book = book;
            this.pageSpriteGroup = pageSpriteGroup;
            this.pageSprite = pageSprite;
            spritePage = new UISprite(this, pageSpriteGroup, pageSprite, Point.Zero);
            if (book.PageNumbers)
            {
                // Numbering assumes this page is added next. With 3 pages already present the
                // label reads 4 and sits at x = +8 as a right page, while left pages use -8.
                new UILabel(this.spritePage, StringCache.Get(book.Pages.Count + 1), new Point(book.Pages.Count % 2 == 0 ? -8 : 8, 2), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.BookPageNumber).Align(Aligns.Center);
            }
        }
        public void TurnPage(bool andUpdateTabs)
        {
            if (Book.TurnPage(this, andUpdateTabs))
            {
                var x = Side == Sides.Left ? Book.Position.X + Book.Position.Width : Book.Position.X;

                Root.SelectItemClosestToCursor();
            }
        }

        /// <summary>
        /// The shadow sprite is created once, only for right pages, and UpdateTurnAnimation needs
        /// it. Left pages from id 2 start at lerpTurn 1, out of view, while ids 0 and 1 start open.
        /// </summary>
        public void SetPageId(int id)
        {
            PageId = id;
            if (PageId % 2 != 0)
            {
                Offset.X = Book.Offset.Width / 2;
                spritePage.Offset.X = -Book.SpineOffset;
            }
            else spritePage.SpriteEffect = SpriteEffects.FlipHorizontally;
            if (Side == Sides.Right && spriteTurnShadow == null)
            {
                spriteTurnShadow = new UISprite(this, pageSpriteGroup, pageSprite + "_shadow", new Point(0, 5));
                spriteTurnShadow.IgnoreParentChildOffset = true;
                spriteTurnShadow.Offset.X = 12 - Book.SpineOffset;
            }
            if (PageId >= 2 && PageId % 2 == 0)
                lerpTurn = 1;
            lerpTurnWidth = 1;
        }
        /// <summary>
        /// Hover and press default to the neutral sprite. The first call creates the button: at x =
        /// 1 and mirrored on left pages, or at width - 46 on right pages. It is non-selectable and
        /// silent because TurnPage plays its own sound. Later calls only swap sprites.
        /// </summary>
        public void SetTurnButton(string group, string neutral, string hover, string press, string disabled, string neutralGamepad = null, string pressGamepad = null, string disabledGamepad = null)
        {
            if (hover == null) hover = neutral;
            if (press == null) press = neutral;
            if (turnButton == null)
            {
                var offset = Side == Sides.Left ? new Point(1, 0) : new Point(Offset.Width - 46, 0);
                turnButton = new UIButton(this, offset, group, neutral, hover, press, disabled, false, UIFeature_Pressable.ActiveModes.Select, GameStatePlayGame.keybindings.GetButton(Side == Sides.Left ? MappingLookup.UI_TAB_PREV : MappingLookup.UI_TAB_NEXT)).Align(Aligns.HorizontalCenter) as UIButton;
                if (Side == Sides.Left)
                    turnButton.SpriteEffect = SpriteEffects.FlipHorizontally;
                turnButton.Selectable = false;
                turnButton.Sound = false;
                turnButton.Activated += () => TurnPage(true);
            }
            else turnButton.SetSprites(group, neutral, hover, press, disabled);
        }

        /// <summary>
        /// Pages off the spread are disabled but still need to finish their turn animation.
        /// </summary>
        protected override void DisabledUpdate()
        {
            UpdateTurnAnimation();
        }
        protected override void Update()
        {
            UpdateTurnAnimation();
        }

        /// <summary>
        /// Each call eases by 20% of the remaining distance, capped at 0.05. From 0 the first step
        /// is 0.05, and with 0.1 left it is 0.02. Snap jumps to the end value.
        /// </summary>
        public void UpdateTurnAnimation(bool snap = false)
        {
            var speed = 0.2f;
            var maxSpeed = 0.05f;
            ScissorChildren = true;
            DoNotScissorCursor = true;
            var lerp = lerpTurn;
            switch (Side)
            {
                case Sides.Left:
                    if (PageId > Book.CurrentLeftPageId)
                    {
                        if (lerpTurn < 1) lerpTurn += Math.Min(maxSpeed, (1 - lerpTurn) * speed);
                        if (snap) lerpTurn = 1;
                    }
                    else
                    {
                        if (lerpTurn > 0) lerpTurn -= Math.Min(maxSpeed, lerpTurn * speed);
                        if (snap) lerpTurn = 0;
                    }
                    if (PageId >= Book.CurrentLeftPageId)
                    {
                        if (lerpTurnWidth < 1) lerpTurnWidth += Math.Min(maxSpeed, (1 - lerpTurnWidth) * speed);
                        if (snap) lerpTurnWidth = 1;
                    }
                    else
                    {
                        if (lerpTurnWidth > 0) lerpTurnWidth -= Math.Min(maxSpeed, lerpTurnWidth * speed);
                        if (snap) lerpTurnWidth = 0;
                    }
                    lerpTurn = MathHelper.Clamp(lerpTurn, 0, 1);
                    lerpTurnWidth = MathHelper.Clamp(lerpTurnWidth, 0, 1);
                    // The page edge slides with SmoothStep up to 32 past the book's half width
                    // while the children shift the opposite way, so content stays put under a
                    // moving scissored edge. With a book 400 wide, lerp 1 gives x = 233.
                    Offset.X = 1 + (int)Math.Round(MathHelper.SmoothStep(0, Book.Offset.Width / 2f + 32, lerpTurn));
                    OffsetChildren.X = -Offset.X;
                    // Only the current left page narrows or widens; the others keep half the
                    // book's width.
                    if (PageId == Book.CurrentLeftPageId)
                    {
                        Offset.Width = (int)MathHelper.Lerp(0, Book.Offset.Width / 2f, lerpTurnWidth);
                    }
                    else Offset.Width = Book.Offset.Width / 2;
                    UpdatePosition();
                    break;
                // A right page moves its left edge from the half width to 0 as it flips. Its
                // content shifts left by up to half the book's width, offset by the spine.
                case Sides.Right:
                    if (PageId < Book.CurrentLeftPageId)
                    {
                        lerpTurn += Math.Min(maxSpeed, (1 - lerpTurn) * speed);
                        if (snap) lerpTurn = 1;
                    }
                    else
                    {
                        lerpTurn -= Math.Min(maxSpeed, lerpTurn * speed);
                        if (snap) lerpTurn = 0;
                    }
                    lerpTurn = MathHelper.Clamp(lerpTurn, 0, 1);
                    if (lerpTurn <= 0) Offset.X = Book.Offset.Width / 2;
                    else
                        Offset.X = (int)Math.Round(MathHelper.SmoothStep(Book.Offset.Width / 2f, 0, lerpTurn));
                    OffsetChildren.X = Book.SpineOffset - (int)MathHelper.Lerp(0, Book.Offset.Width / 2f, lerpTurn);
                    // The shadow fades in over the first 0.1 of the turn (lerp times 10), then
                    // uses 5 - 5 * lerp. Color scaling clamps at full, so the shadow stays opaque
                    // until about 0.8 and fades to nothing at 1; at 0.9 the factor is 0.5.
                    if (lerpTurn < 0.1f)
                        spriteTurnShadow.SetColor(Color.White * lerpTurn * 10);
                    else if (lerpTurn > 0)
                        spriteTurnShadow.SetColor(Color.White * (5 - lerpTurn * 5));
                    else
                        spriteTurnShadow.SetColor(Color.Transparent);
                    break;
            }
            spritePage.UpdatePosition();
            // Easing only approaches its ends, so these thresholds finish it. A fully turned page
            // is hidden.
            if (lerpTurn >= 0.995f)
            {
                lerpTurn = 1;
                Visible = false;
            }
            if (lerpTurn <= 0.005f)
            {
                lerpTurn = 0;
            }
            if (lerpTurnWidth >= 0.995f)
            {
                lerpTurnWidth = 1;
            }
            if (lerpTurnWidth < 0.005f)
            {
                lerpTurnWidth = 0;
            }
        }

        /// <summary>
        /// Draws the normal-layer text queued by this page's labels right after its children, so
        /// the text stays in this page's draw order rather than the later pages'.
        /// </summary>
        protected override void AfterChildrenDraw(BaseGame game, Color color)
        {
            UILabel.RenderQueuedText(game, UILabel.TextLayer.Normal, true, color);
        }
    }
}
