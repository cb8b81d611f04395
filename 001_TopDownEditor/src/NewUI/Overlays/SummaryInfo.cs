/*
 * Draws world-anchored overlay text above game objects: a floating summary per interactable
 * object, short-lived text or icon popups, and a bobbing target marker. The constructor stores the
 * instance in a static field, so the static AddSummary, AddText and AddIcon entry points act on
 * whichever SummaryInfo was built last. AddSummary builds text from the object's type and reuses
 * or creates a Summary matched by object reference. Each frame Update orders the summaries by
 * world Y, then detaches the ones whose timers and labels are finished and moves them into a pool
 * for reuse. TempText popups hide themselves when their life runs out, and a hidden popup is
 * reused by the next request. TargetObject works on its own, placing a marker over the player's
 * targeted sim or interactable object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Overlays
{
    class SummaryInfo : UIElementBase
    {
        /// <summary>
        /// Set by the constructor; every static entry point dereferences it, so calling one before
        /// any SummaryInfo exists throws NullReferenceException.
        /// </summary>
        private static SummaryInfo summaryInfo;
        /// <summary>
        /// Scratch list filled during the first loop of Update, because removing from summaries
        /// inside its own foreach would invalidate the enumerator.
        /// </summary>
        private List<Summary> transferToPool;
        /// <summary>
        /// Detached summaries waiting for reuse; AddSummaryToDict takes from the end before it
        /// creates a new one.
        /// </summary>
        private List<Summary> pool;
        /// <summary>
        /// Live summaries. Their order matters, because Summary.Update offsets each summary only by
        /// the summaries that come before it in this list.
        /// </summary>
        private List<Summary> summaries;
        /// <summary>
        /// Grows but never shrinks; a popup counts as free whenever it is not Visible.
        /// </summary>
        private List<TempText> tempTexts;

        public SummaryInfo(UIElementBase parent) : base(parent)
        {
            IgnoreMouseover = true;

            summaryInfo = this;
            summaries = new List<Summary>(8);

            transferToPool = new List<Summary>(8);
            pool = new List<Summary>(16);

            tempTexts = new List<TempText>(8);
        }

        protected override void Update()
        {
            IgnoreMouseover = true;

            // Orders by Summary.SortValue, which is the anchor's world Y, so the offset pass in
            // Summary.Update depends on vertical order.
            summaries.MergeSort(Sort.OrderBy.SortValue);

            foreach (var s in summaries)
            {
                // A summary is kept while either timer is running or either label is still
                // visible, and it is re-attached to this element each frame.
                if (s.Active || s.DialogueActive || s.LabelsVisible)
                {
                    s.SetParent(this);
                }
                else
                {
                    // Only queued here; the actual removal happens in the second loop.
                    s.SetParent(null);
                    transferToPool.Add(s);
                }
            }

            foreach (var s in transferToPool)
            {
                // Clears both texts and the object reference, so GetLiveSummary can no longer
                // match this summary to its old object.
                s.UnsetObject();
                summaries.Remove(s);
                pool.Add(s);
            }
            transferToPool.Clear();
        }

        /// <summary>
        /// Linear search with == on object, which compares references; returns null when no live
        /// summary matches.
        /// </summary>
        private Summary GetLiveSummary(object obj)
        {
            foreach (var s in summaries)
            {
                if (s.Object == obj) return s;
            }
            return null;
        }

        /// <summary>
        /// Text is chosen by type. Signpost uses the PC text and falls back to the GC text when
        /// that is blank. Postbox uses the home's display name. Sign uses a localised open or
        /// closed word, with the name of the first saved shop whose HomeID matches as the title.
        /// Any other type leaves text null, so nothing is added.
        /// </summary>
        private void Add(InteractableObject obj)
        {
            UILabel.TextHAlignments alignment = UILabel.TextHAlignments.Center;
            string text = null;
            string title = null;

            switch (obj.type)
            {
                case InteractType.Signpost:
                    alignment = UILabel.TextHAlignments.Left;
                    text = BookManager.AllSigns[obj.CustomData].Text_PC;
                    if (string.IsNullOrWhiteSpace(text)) text = BookManager.AllSigns[obj.CustomData].Text_GC;
                    break;
                case InteractType.Postbox:
                    text = GameStatePlayGame.Overview.HomeLookup[obj.HomeID].DisplayName;
                    break;
                case InteractType.Sign:
                    text = TextManager.Get(obj.Open ? "UI_OpenAdjective" : "UI_Closed");
                    foreach (Shop s in GameStatePlayGame.saveData.SavedShops)
                    {
                        if (s.HomeID == obj.HomeID)
                        {
                            title = s.Name;
                            break;
                        }
                    }
                    break;
            }

            // Blank text changes nothing, and an existing summary is not refreshed, so it hides
            // once its duration passes.
            if (!string.IsNullOrWhiteSpace(text))
            {
                // Makes sure a summary exists before the lookup. SetMain resets its frame counter,
                // so repeated calls keep it alive.
                AddSummaryToDict(obj);
                GetLiveSummary(obj).SetMain(text, alignment);
                if (!string.IsNullOrWhiteSpace(title)) GetLiveSummary(obj).SetTitle(title);
            }
        }

        /// <summary>
        /// Does nothing if obj already has a live summary, so each object gets at most one summary.
        /// </summary>
        private void AddSummaryToDict(object obj)
        {
            if (GetLiveSummary(obj) != null) return;

            Summary summary;

            if (pool.Count > 0)
            {
                summary = pool.Last();
                pool.Remove(summary);
                // Pooled summaries were detached in Update, so they must be re-attached here.
                summary.SetParent(this);
            }
            else
            {
                summary = new Summary(this);
            }

            summary.SetObject(obj, this);
            summaries.Add(summary);
        }

        public static void AddSummary(InteractableObject obj)
        {
            summaryInfo.Add(obj);
        }

        /// <summary>
        /// Returns the first hidden popup in list order; a new one is created only when every popup
        /// is visible.
        /// </summary>
        private TempText GetTempText()
        {
            foreach (var s in tempTexts)
            {
                if (!s.Visible) return s;
            }
            var text = new TempText(this);
            tempTexts.Add(text);
            return text;
        }

        /// <summary>
        /// Passes tieToPlayer as true, so the Vector2.Zero position is replaced in TempText.Update
        /// by a point 80 px above the player's centre.
        /// </summary>
        public static TempText AddText(string text, UILabel.WriteStyles writeStyle = UILabel.WriteStyles.Left)
        {
            var summary = summaryInfo.GetTempText();
            summary.InitText(text, Vector2.Zero, writeStyle, true);
            // Each reused popup is raised again with BringChildToTop, because reuse alone does not
            // change its place among the children.
            summaryInfo.BringChildToTop(summary);
            return summary;
        }

        /// <summary>
        /// Fixed world position; the text does not follow the player.
        /// </summary>
        public static TempText AddText(string text, Vector2 position, UILabel.WriteStyles writeStyle = UILabel.WriteStyles.Left)
        {
            var summary = summaryInfo.GetTempText();
            summary.InitText(text, position, writeStyle, false);
            summaryInfo.BringChildToTop(summary);
            return summary;
        }

        /// <summary>
        /// Icons always get the default life of 180 frames, and their position is fixed.
        /// </summary>
        public static TempText AddIcon(string group, string name, Vector2 position, TempText.IconAnimation animation = TempText.IconAnimation.None)
        {
            var summary = summaryInfo.GetTempText();
            summary.InitIcon(group, name, position, animation: animation);
            summaryInfo.BringChildToTop(summary);
            return summary;
        }

        public static TempText AddIcon(int sprite, Vector2 position, TempText.IconAnimation animation = TempText.IconAnimation.None)
        {
            var summary = summaryInfo.GetTempText();
            summary.InitIcon(sprite, position, animation: animation);
            summaryInfo.BringChildToTop(summary);
            return summary;
        }

        /// <summary>
        /// A pooled popup that shows either a label or an icon, never both. It counts frames and
        /// hides itself after maxLife, which frees it for GetTempText.
        /// </summary>
        public class TempText : UIElementBase
        {
            public enum IconAnimation
            {
                None,
                Up,
                Down,
                JustBounce,
            }

            /// <summary>
            /// Wrap width used before measuring; the label is then shrunk to its rendered width.
            /// </summary>
            const int DEFAULT_WIDTH = 160;

            IconAnimation iconAnimation;
            UILabel label;
            UISprite icon;
            /// <summary>
            /// Number of Update calls since the last Init or ResetLife. With maxLife 180 the popup
            /// draws for life 0 to 180 and hides on the 181st update.
            /// </summary>
            int life;
            bool tieToPlayer;
            float maxLife;
            /// <summary>
            /// Fraction of life used, from 0 to about 1, which drives the exit slide.
            /// </summary>
            float iconLerp;
            Vector2 position;
            public UISprite Icon => icon;

            public Vector2 Position { get => position; set => position = value; }

            public TempText(UIElementBase parent) : base(parent, new Rectangle(0, 0, 1, 1))
            {
                label = new UILabel(this, "", new Rectangle(0, 0, DEFAULT_WIDTH, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.Junicode_11W_Outline, false, true)
                {
                    CanPressToCompleteTypewrite = false,
                    DrawAtWorldPosition = true,
                    DoNotQueue = true,
                }.Align(Aligns.top_center) as UILabel;
                icon = new UISprite(this, "Pixel", "Pixel")
                { 
                    OverrideDrawPosition = true,
                }.Align(Aligns.top_center) as UISprite;
            }

            /// <summary>
            /// Turns the label off and resets life, so a popup that showed text before is fully
            /// switched to icon mode.
            /// </summary>
            public void InitIcon(string group, string name, Vector2 position, float maxLife = 180, IconAnimation animation = IconAnimation.None)
            {
                Visible = true;
                label.Visible = false;
                icon.Visible = true;
                life = 0;
                icon.SetSprite(group, name);
                icon.OverridenPosition = position;
                Position = position;
                this.maxLife = maxLife;
                iconAnimation = animation;
                tieToPlayer = false;
            }

            public void InitIcon(int sprite, Vector2 position, float maxLife = 180, IconAnimation animation = IconAnimation.None)
            {
                Visible = true;
                label.Visible = false;
                icon.Visible = true;
                life = 0;
                icon.SetSprite(sprite, SpriteTypes.Standard);
                icon.OverridenPosition = position;
                Position = position;
                this.maxLife = maxLife;
                iconAnimation = animation;
                tieToPlayer = false;
            }

            public void InitText(string text, Vector2 position, UILabel.WriteStyles writeStyle, bool tieToPlayer, float maxLife = 180)
            {
                Visible = true;
                label.Visible = true;
                icon.Visible = false;
                life = 0;
                // Resets the width to the default before SetText, so wrapping does not use the
                // narrower width of the previous text. The width is then shrunk to the rendered
                // size and the label is centred: a rendered width of 100 gives X = -50.
                label.Offset.Width = DEFAULT_WIDTH;
                label.writeStyle = writeStyle;
                label.SetText(text, typewrite: false);
                Position = position;
                label.WorldPosition = position;
                label.Offset.Width = label.RenderedWidth;
                label.Offset.X = -label.RenderedWidth / 2;
                this.maxLife = maxLife;
                this.tieToPlayer = tieToPlayer;
            }

            /// <summary>
            /// Restarts the countdown without touching the content, which keeps a popup on screen
            /// longer.
            /// </summary>
            public void ResetLife()
            {
                life = 0;
            }

            protected override void Update()
            {
                if (tieToPlayer)
                {
                    // Moves only the label; both InitIcon overloads clear tieToPlayer, so icons
                    // never follow the player.
                    label.WorldPosition = GameStatePlayGame.player.MovementComp.Location.Center.ToVector2() + new Vector2(0, -80);
                }
                else
                {
                    label.WorldPosition = position;
                }

                label.SolidBackground = Color.Black * UILabel.TextBackgroundStrengthNormalized;

                if (icon.Visible)
                {
                    var offset = Vector2.Zero;

                    iconLerp = life / (float)maxLife;

                    // The shake starts once, on the first frame, because life is incremented only
                    // at the end of Update. JustBounce shakes like Up but skips the exit slide
                    // below.
                    if (life == 0)
                    {
                        switch (iconAnimation)
                        {
                            case IconAnimation.Up:
                                icon.Shake(1, UIElementBase.ShakeModes.Up);
                                break;
                            case IconAnimation.Down:
                                icon.Shake(1, UIElementBase.ShakeModes.Down);
                                break;
                            case IconAnimation.JustBounce:
                                icon.Shake(1, UIElementBase.ShakeModes.Up);
                                break;
                        }
                    }

                    // In the last quarter of life, Up and Down slide 20 px with a back-ease. With
                    // maxLife 180 and life 162, iconLerp is 0.9, so the ease parameter is (0.9 -
                    // 0.75) * 4 = 0.6.
                    if (iconLerp > 0.75f)
                    {
                        switch (iconAnimation)
                        {
                            case IconAnimation.Up:
                                offset.Y = -(float)PennerDoubleAnimation.BackEaseIn((iconLerp - 0.75f) * 4, 0, 20, 1);
                                break;
                            case IconAnimation.Down:
                                offset.Y = (float)PennerDoubleAnimation.BackEaseIn((iconLerp - 0.75f) * 4, 0, 20, 1);
                                break;
                        }
                    }

                    icon.OverridenPosition = position + offset + icon.ShakeOffset.ToVector2();
                }

                life++;
                if (life > maxLife)
                {
                    Visible = false;
                }
            }
        }

        /// <summary>
        /// Floating box above one object, with a main label and an optional title. It stays while
        /// SetMain or SetTitle keep resetting its counter and hides once framesActive exceeds
        /// duration.
        /// </summary>
        class Summary : UIElementBase
        {
            const int DefaultWidth = 160;

            UILabel mainLabel;
            UILabel titleLabel;
            public bool Active { get; private set; }
            public bool DialogueActive { get; private set; }
            /// <summary>
            /// Counts frames since the last SetMain or SetTitle, but it only advances while the
            /// title is empty or has finished typing.
            /// </summary>
            int framesActive;
            int duration;
            public object Object { get; private set; }
            SummaryInfo summaryInfo;
            UINineSlice backing;
            Vector2 position;
            /// <summary>
            /// Smoothed horizontal offset added to both labels.
            /// </summary>
            Vector2 pushAway;
            public Summary(UIElementBase parent) : base(parent, new Rectangle(0, 0, 1, 1))
            {
                mainLabel = new UILabel(this, "", new Rectangle(0, 0, DefaultWidth, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.Junicode_08W_Outline, false, true)
                {
                    DoNotQueue = true,
                    DrawAtWorldPosition = true,
                    SpaceParagraphs = false,
                    CanPressToCompleteTypewrite = false
                }.Align(Aligns.center) as UILabel;
                titleLabel = new UILabel(this, "", new Rectangle(0, 0, DefaultWidth, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.Junicode_08W_Outline, false, true)
                {
                    CanPressToCompleteTypewrite = false,
                    DoNotQueue = true,
                    DrawAtWorldPosition = true,
                    SpaceParagraphs = false,
                }.Align(Aligns.center) as UILabel;
            }

            /// <summary>
            /// Read by SummaryInfo.Update to decide whether this summary goes back to the pool.
            /// </summary>
            public bool LabelsVisible => titleLabel.Visible || mainLabel.Visible;

            /// <summary>
            /// Ignores key; summaries sort by the world Y of their anchor.
            /// </summary>
            public override float SortValue(string key)
            {
                return position.Y;
            }

            public void SetObject(object obj, SummaryInfo info)
            {
                Object = obj;
                summaryInfo = info;
            }

            public void UnsetObject()
            {
                mainLabel.SetText("", false);
                titleLabel.SetText("", false);
                Object = null;
                summaryInfo = null;
            }

            /// <summary>
            /// The label is laid out again only when the summary is inactive or the text has
            /// changed. Repeating the same text therefore just extends the timer and does not
            /// restart the typewriter effect.
            /// </summary>
            public void SetMain(string text, UILabel.TextHAlignments align = UILabel.TextHAlignments.Center)
            {
                if (!Active || mainLabel.RawText != text)
                {
                    var startingOffset = mainLabel.Offset;
                    mainLabel.Offset.Width = DefaultWidth;
                    mainLabel.LineHeight = 17;
                    mainLabel.SetText(text, true);
                    mainLabel.Offset.Width = mainLabel.RenderedWidth;
                    mainLabel.Visible = true;
                    // Lifts the label by twice its height; a height of 17 gives 32 - 34 = -2.
                    mainLabel.Offset.Y = 32 - mainLabel.RenderedHeight * 2;
                    mainLabel.TextHAlignment = align;
                    if (align == UILabel.TextHAlignments.Left)
                    {
                        mainLabel.Offset.X = 0;
                    }
                    else
                    {
                        mainLabel.Offset.X = 0;
                    }

                    if (startingOffset != mainLabel.Offset) mainLabel.UpdatePosition();

                    framesActive = 0;
                    // Runs Update at once, so the labels are placed in the same frame instead of
                    // waiting for the next one.
                    Update();
                }

                framesActive = 0 ;
                // Always 60 here. Because SetTitle also writes duration, the last call of the two
                // decides it.
                duration = 60;
                Active = true;
            }

            /// <summary>
            /// Works like SetMain but is gated on DialogueActive, shows the text without typing it,
            /// and takes its duration from the caller.
            /// </summary>
            public void SetTitle(string text, int duration = 60)
            {
                if (!DialogueActive || text != titleLabel.RawText)
                {
                    titleLabel.TextHAlignment = UILabel.TextHAlignments.Left;
                    titleLabel.LineHeight = 17;
                    titleLabel.Offset.Width = DefaultWidth;
                    titleLabel.SetText(text, false);
                    titleLabel.Offset.Width = titleLabel.RenderedWidth;
                    titleLabel.Visible = true;

                    framesActive = 0;
                    Update();
                }

                framesActive = 0;
                this.duration = duration;
                DialogueActive = true;
            }

            protected override void Update()
            {
                var start = Offset;

                // Anchor is the object's top centre raised by 16 px; odd coordinates that equal 1
                // mod 2 are bumped up by one to make them even.
                if (Object is InteractableObject iObj)
                {
                    position = new Vector2(iObj.Location.Center.X, iObj.Location.Top) + new Vector2(0, -16);

                    if (position.X % 2 == 1) position.X += 1;
                    if (position.Y % 2 == 1) position.Y += 1;
                }

                // With the default player camera, the screen offset is the anchor minus the camera
                // position moved by (640, 360); otherwise it is the anchor minus the camera
                // window's top-left.
                if (BaseGame.camera.UsingDefaultPlayerCamera)
                {
                    Offset.Location = position.ToPoint() - (GameStatePlayGame.player.cameraAdjust.ActualCameraPosition.ToPoint() -
                        new Point(640, 360));
                }
                else
                {
                    Offset.Location = position.ToPoint() - BaseGame.CameraWindowRect.Location;
                }

                titleLabel.SolidBackground = Color.Black * UILabel.TextBackgroundStrengthNormalized;
                mainLabel.SolidBackground = Color.Black * UILabel.TextBackgroundStrengthNormalized;

                // Places the main label's bottom at the anchor, adding 1 when its height is odd: a
                // height of 17 puts its top at anchor Y - 16.
                mainLabel.WorldPosition = new Vector2(position.X, position.Y + -mainLabel.RenderedHeight + (mainLabel.RenderedHeight % 2 == 1 ? 1 : 0));

                // A left-aligned label is shifted left by its full width, so its right edge sits
                // at the anchor.
                if (mainLabel.TextHAlignment == UILabel.TextHAlignments.Left)
                {
                    var offset = new Vector2(-mainLabel.RenderedWidth, 0);
                    mainLabel.WorldPosition += offset;
                }

                // Reserves 19 px for the main label only when it has text and is visible, so the
                // title drops down when the summary shows a title alone.
                var mainLineHeight = mainLabel.RawText.Length == 0 || !mainLabel.Visible ? 0 : 19;

                titleLabel.WorldPosition = position + 
                    new Vector2(-titleLabel.RenderedWidth, -mainLineHeight -titleLabel.RenderedHeight - 8);

                // The timer pauses while the title is still typing out.
                if (titleLabel.RawText.Length == 0 || titleLabel.TypeWriterAtEnd)
                {
                    framesActive++;
                }

                // Hides both labels. With Active, DialogueActive and LabelsVisible all false,
                // SummaryInfo.Update sends this summary to the pool on its next pass.
                if (framesActive > duration)
                {
                    Active = false;
                    DialogueActive = false;
                    mainLabel.Visible = false;
                    titleLabel.Visible = false;
                }

                var localPushAway = Vector2.Zero;

                // Only summaries earlier in the sorted list count. Each one within 32 px on X adds
                // (32 - distance) * 2 toward its own side: one 10 px to the right adds +44, and
                // one at the same X adds -64.
                foreach (var s in summaryInfo.summaries)
                {
                    if (s == this) break;
                    var dir = s.position.X - position.X > 0 ? 1 : -1;
                    localPushAway.X += Math.Max(32f - Math.Abs(s.position.X - position.X), 0) * 2 * dir;
                }

                // Moves 10% of the remaining gap per frame, so the offset eases toward its target
                // instead of jumping.
                pushAway += (localPushAway - pushAway) * 0.1f;

                mainLabel.WorldPosition += pushAway;
                titleLabel.WorldPosition += pushAway;

                // Repositions only when the screen offset has changed.
                if (start != Offset) UpdatePosition();
            }
        }
    }

    /// <summary>
    /// Places a bobbing marker over the player's targeted sim or, failing that, over the object the
    /// player can interact with. Visible is cleared at the start of every frame and set again only
    /// when a position is found.
    /// </summary>
    class TargetObject : UIElementBase
    {
        int count;
        UISprite sprite;

        public TargetObject(UIElementBase parent) : base(parent, new Rectangle(0, 0, parent.Offset.Width, parent.Offset.Height))
        {
            IgnoreMouseover = true;

            sprite = new UISprite(this, "UI/Misc", "target")
            { 
                OverrideDrawPosition = true,
            }.Align(Aligns.center) as UISprite;
        }

        protected override void Update()
        {
            Visible = false;

            var p = GameStatePlayGame.player;
            var target = GameStatePlayGame.player.TargetedSim;
            var position = Vector2.Zero;

            // A targeted sim wins only if it is not being ridden, the player has nothing to pick
            // up and holds nothing, and the UI is being drawn.
            if (target != null && !target.IsBeingRidden && !p.SomethingToPickup && !p.ActionComponent.HoldingObject && GameStatePlayGame.DrawUI)
            {
                position = new Vector2(target.moveComp.Location.Center.X, (target.moveComp.Location.Y + 32));
            }
            else if (p.SomethingToInteract)
            {
                position = new Vector2(p.ObjToInteract.Location.Center.X, p.ObjToInteract.Location.Location.Y);
                // Raises the marker by the object's height, then applies the object's own offset;
                // mailboxes are also moved 19 px left.
                position.Y -= (int)p.ObjToInteract.height;
                position.Y += p.ObjToInteract.AdditionalTargetArrowOffset;
                switch (p.ObjToInteract.type)
                {
                    case InteractType.MailBox:
                        position.X -= 19;
                        break;
                }
            }

            sprite.Align(Aligns.center);
            sprite.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);

            // A computed position of exactly (0, 0) is treated the same as having no target.
            if (position != Vector2.Zero)
            {
                Visible = true;
                // The bob is sin(count * 0.15) * 1.5 rounded, so it lies between -2 and 2 px. The
                // drop-in starts 16 px up and settles 8 px up after 8 frames; count resets while
                // hidden, so the drop-in replays each time the marker appears.
                position.Y += (float)Math.Round(Math.Sin(count * 0.15f) * (12 / 8f));
                position += new Vector2(0, -16 + Math.Min(count, 8));
                sprite.OverridenPosition = position;
                count++;
            }
            else
            {
                count = 0;
            }
         }
    }
}
