/*
 * Shows a paper reward popup that stacks reward sections (items, tool experience, grandmaster
 * points, friendship, stat increase, secret code) under a header banner and animates them one
 * after another. Callers get an instance from Create and chain the Add methods; each builds a
 * nested section on the shared nine-slice and re-stacks every section vertically. Items must all
 * be collected by pressing them before any animation runs. The first close request is cancelled
 * and turns on the animation pass, which calls each section's Action in list order. Once all
 * sections report done, or all items are taken, the popup asks its root to close after a short
 * pause.
 */
using MonoProtoFramework.NewUI;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using TopDownEditor.NewUI.Screens;
using TopDownEditor.NewUI.Screens.Ledger;


namespace TopDownEditor.NewUI
{
    /// <summary>
    /// Popup root element; its width is fixed at 172 and its height is recomputed by UpdateSections
    /// whenever a section is added.
    /// </summary>
    class GenericReward: UIElementBase
    {
        /// <summary>
        /// Base for one horizontal band of the popup; GenericReward drives it each frame through
        /// Action and gates the whole sequence on CanClose.
        /// </summary>
        abstract class RewardSection: UIElementBase
        {
            public RewardSection(UIElementBase parent, Rectangle rect) : base(parent, rect, false)
            {
            }

            /// <summary>
            /// Called once per frame while this section is the active one; returns true when its
            /// animation and trailing wait are over, which moves GenericReward on to the next
            /// section.
            /// </summary>
            public abstract bool Action();
            /// <summary>
            /// Every section must return true here before any section's Action is called, so one
            /// section returning false holds back the whole animation pass.
            /// </summary>
            public abstract bool CanClose();

            /// <summary>
            /// Used as the header text when this section is the selected element; null unless a
            /// subclass overrides it.
            /// </summary>
            public virtual string Name()
            {
                return null;
            }
        }
        /// <summary>
        /// Counts a friendship change down one point at a time, moving the heart bar from the old
        /// value to the current one.
        /// </summary>
        class FriendshipSection : RewardSection
        {
            ScriptSim_NPC sim;
            HeartBar heartBar;
            /// <summary>
            /// Points still left to animate; positive for a gain, negative for a loss, moving one
            /// step toward zero per tick.
            /// </summary>
            int difference;
            bool finished = false;
            int startDifference = 0;
            UILabel label;
            /// <summary>
            /// Frames counted after the count reaches zero, so the final state stays on screen
            /// before Action reports done.
            /// </summary>
            int waitFrames = 0;
            public FriendshipSection(UIElementBase parent, ScriptSim_NPC sim, int oldValue) : base(parent, new Rectangle(0,0, parent.Offset.Width, 40))
            {
                this.sim = sim;
                // The sim already holds the new cumulative happiness, so the change is worked out
                // backwards from the old value the caller passes in.
                difference = sim.saveData.HappinessCumulative - oldValue;
                this.startDifference = difference;
                this.Align(Aligns.MiddleTop);
                var left = new UISprite(this, "UI/Misc", "reward_avatar_box", new Point(24, 8)).Align(Aligns.MiddleLeft);
                var sim_ui = new UISim(left, sim.UniqueID, new Point(2), true, UISim.Types.Avatar, UISim.Outlines.None);
                this.label = new UILabel(this, Text(), new Point(22, 14), UILabel.TextHAlignments.Middle, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Text, bold: false).Align(Aligns.MiddleTop) as UILabel;
                heartBar = new HeartBar(this, new Point(22, 29), sim, UISimRow.Styles.Normal, true).Align(Aligns.MiddleTop) as HeartBar;
                // A negative offset of the full change makes the heart bar first show the old
                // happiness; without animation it jumps straight there.
                heartBar.SetHappinessOffset(-difference, false);
                new ThreeSlice(this, "UI/ThreeSlice", "reward_top", Point.Zero,parent.Offset.Width - 30).Align(Aligns.MiddleTop);
            }

            string Text()
            {
                return StringCache.GetAppend(difference, " "+TextManager.Get("UI_Abbreviation_FriendshipPoints"));
            }

            /// <summary>
            /// A step is taken only on frames where the root frame count divides by the speed and
            /// no heart is mid-animation, so hearts never overlap.
            /// </summary>
            public override bool Action()
            {
                // Adjust how fast it moves based on the size of the change
                int speed = (int)MathHelper.Clamp((6 - Math.Abs(difference) / 10f), 3, 6);
                if (this.Root.Frames % speed == 0 && !heartBar.IsAHeartAnimating())
                {
                    // The sign is taken before the step so the pitch formula still matches the
                    // direction on the step that reaches zero.
                    bool positive = difference > 0;
                    if(difference<0)
                    {
                        difference++;
                    }
                    if (difference > 0)
                    {
                        difference--;
                    }
                    if (!finished)
                    {
                        if (startDifference != 0)
                        {
                            if (positive)
                            {
                                // For a gain the pitch rises toward 0 as the count shrinks; with a
                                // start of 10, the first step (9 left) plays at -0.9 and the last
                                // at 0.
                                SoundManager.PlaySound("HeartPlop", pitch: -(difference / (float)startDifference));
                            }
                            else
                            {
                                // For a loss the pitch falls instead; with a start of -10, the
                                // first step (-9 left) gives 0.9 - 1 = -0.1 and the last gives -1.
                                SoundManager.PlaySound("HeartPlop", pitch: (difference / (float)startDifference) - 1);
                            }
                        }
                        label.SetText(Text());
                        // Shrinking the negative offset by one point each step moves the bar one
                        // point closer to the real happiness.
                        heartBar.SetHappinessOffset(-difference, true);
                    }
                    if (difference == 0)
                    {
                        finished = true;
                    }
                }
                if (finished)
                {
                    // Once the count is done the points label is hidden and the trailing wait
                    // starts.
                    label.Visible = false; ;
                    waitFrames++;
                }
                // Done once the wait reaches WAIT_AFTER_FINISHED_FRAMES (60) frames after the
                // count ended.
                return waitFrames >= WAIT_AFTER_FINISHED_FRAMES;
            }
            public override bool CanClose()
            {
                return true;
            }
        }

        /// <summary>
        /// Counts a stat value up from its old figure to the new one, shaking the number each time
        /// it changes.
        /// </summary>
        class StatSection : RewardSection
        {
            int difference;
            int startDifference = 0;
            bool finished = false;
            /// <summary>
            /// Number shown on screen; starts at the old value and gains one each time difference
            /// drops by one, so value + difference stays equal to the new value.
            /// </summary>
            int value = 0;
            UILabel differenceLabel;
            UILabel statLabel;
            int waitFrames = 0;
            /// <summary>
            /// Frames waited before counting starts, letting the popup settle first.
            /// </summary>
            int initialWait = 0;
            public StatSection(UIElementBase parent, StatType stat, int newValue, int increasedBy) : base(parent, new Rectangle(0, 0, parent.Offset.Width, 40))
            {
                difference = increasedBy;
                this.startDifference = increasedBy;
                // The shown value starts at the old stat, e.g. new 12 increased by 3 shows 9
                // first.
                value = newValue - increasedBy;
                this.Align(Aligns.MiddleTop);
                var left = new UISprite(this, "UI/Misc", "reward_avatar_box", new Point(24, 8)).Align(Aligns.MiddleLeft);
                var sim_ui = new UISim(left, 0, new Point(2), true, UISim.Types.Avatar, UISim.Outlines.None);
                new UILabel(this, NPCStats.GetStatName(stat), new Point(58, 20), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.HeaderLarge_Integral, bold: false);
                statLabel = new UILabel(this, StringCache.Get(value), new Point(-16, 20), UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.HeaderLarge_Integral, bold: false).Align(Aligns.MiddleRight) as UILabel;
                new ThreeSlice(this, "UI/ThreeSlice", "reward_top", Point.Zero, parent.Offset.Width - 30).Align(Aligns.MiddleTop);
            }

            string Text()
            {
                return StringCache.Get(difference);
            }

            public override bool Action()
            {
                // Adjust how fast it moves based on the size of the change
                int speed = (int)MathHelper.Clamp((6 - Math.Abs(difference) / 10f), 3, 6);
                // For the first 60 frames nothing counts; only after that do steps begin.
                if(initialWait < WAIT_AFTER_FINISHED_FRAMES)
                {
                    initialWait++;
                }
                else if (this.Root.Frames % 10 == 0 && difference > 0)
                {
                    difference--;
                    value++;
                    if (!finished)
                    {
                        // Pitch climbs toward 0 as the count runs out: with a start of 4, steps
                        // play at -0.75, -0.5, -0.25 and 0. With a start of 0 this line is never
                        // reached, because difference is never above 0.
                        SoundManager.Play("HeartPlop", pitch: -(difference / (float)startDifference));
                    }
                    statLabel.Shake(0.5f, ShakeModes.WiggleX);
                }
                // The 60-frame trailing wait begins only once the count has reached zero.
                if (difference == 0)
                {
                    waitFrames++;
                }
                // The label is refreshed every frame, not only on steps.
                statLabel.SetText(StringCache.Get(value));
                return waitFrames >= WAIT_AFTER_FINISHED_FRAMES;
            }
            public override bool CanClose()
            {
                return true;
            }
        }

        /// <summary>
        /// Shows a fixed numeric code that is typed out letter by letter, then reports done after a
        /// short wait.
        /// </summary>
        class SecretCodeSection : RewardSection
        {
            int waitFrames = 0;
            string codeString;
            public SecretCodeSection(UIElementBase parent, ScriptSimBase sim, List<int> code) : base(parent, new Rectangle(0, 0, parent.Offset.Width, 40))
            {
                new UILabel(this, TextManager.Get("UI_Reward_SecretCode"), new Point(12, 14), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Text, bold: false).Align(Aligns.TopLeft);
                // The text opens with a speed tag for the label's Speed write style, followed by
                // the numbers separated by single spaces; [4, 7, 1] becomes "<speed:0.2>4 7 1".
                codeString = "<speed:0.2>";
                for (int i = 0; i < code.Count; i++)
                {
                    codeString += code[i]+"";
                    if (i < code.Count -1)
                    {
                        codeString += " ";
                    }
                }
                new ThreeSlice(this, "UI/ThreeSlice", "reward_top", Point.Zero, parent.Offset.Width - 30).Align(Aligns.MiddleTop);

                
            }

            /// <summary>
            /// The code label is built on the first call rather than in the constructor, so its
            /// typing starts only when this section becomes the active one.
            /// </summary>
            public override bool Action()
            {
                if(waitFrames == 0)
                {
                    var label = new UILabel(this, codeString, new Point(-12, 14), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Speed, TextStyleEnum.Text, bold: false).Align(Aligns.MiddleRight) as UILabel;
                    // The label is aligned to the middle right and then shifted left by its own
                    // rendered width, so it ends up fully inside the band.
                    label.Offset.X -= label.RenderedWidth;
                }
                
                waitFrames++;
                // Done after 30 calls, counting the one that built the label.
                return waitFrames >= 30;
            }
            public override bool CanClose()
            {
                return true;
            }
        }

        /// <summary>
        /// Pours experience points into whichever held tool has the least XP, animating the points
        /// label, the level text and the progress bar.
        /// </summary>
        class ToolExperienceSection : RewardSection
        {
            public string Name { get; private set; }
            ToolLevellingType toolType;
            bool finished = false;
            /// <summary>
            /// Points still to hand out; reduced in chunks during Action and passed on to the tool
            /// as XP.
            /// </summary>
            int points;
            UILabel label, label2;
            PickupableObject obj = null;
            ToolLevel level;
            int waitFrames = 0;
            /// <summary>
            /// Frames since the last sound, so a fast count does not play the sound on every step.
            /// </summary>
            int framesSinceSound;
            Bar bar;
            public ToolExperienceSection(UIElementBase parent, int points) : base(parent, new Rectangle(0, 0, parent.Offset.Width, 40))
            {
                Align(Aligns.MiddleTop);
                this.points = points;

                // The loop keeps the tool with the lowest current XP; the strict comparison means
                // ties go to the type that comes first in enum order.
                int lowestValue = int.MaxValue;
                var allTypes = Enum.GetValues(typeof(ToolLevellingType));
                foreach (ToolLevellingType type in allTypes)
                {
                    // These three types are never candidates.
                    if (type == ToolLevellingType.None || type == ToolLevellingType.CaveSpelunking || type == ToolLevellingType.LandSpelunking)
                    {
                        continue;
                    }

                    // Types with no matching tool in the player's inventory are skipped, so obj
                    // stays null when the player holds none.
                    PickupableObject objForTool = GameStatePlayGame.player.Inventory.GetPickupForTool(type);
                    if(objForTool != null)
                    {
                        int value = objForTool.GetToolLevel().CurrentXP;
                        if(value < lowestValue)
                        {
                            toolType = type;
                            obj = objForTool;
                            lowestValue = value;
                        }
                    }
                }

                // A requested amount of exactly 1 is replaced by the XP still needed for the
                // chosen tool type's next level, taken from the save data.
                if(points == 1 && toolType != ToolLevellingType.None)
                {
                    this.points = GameStatePlayGame.saveData.PlayerData.GetToolLevel(toolType).GetXPToNextLevel();
                }
                

                // With no tool found, only a placeholder label is built; label, label2 and bar
                // stay null, and Action returns at once for this case.
                if (obj == null)
                {
                    new UILabel(this, "No tools", new Point(0, 16), UILabel.TextHAlignments.Middle, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Text, bold: false).Align(Aligns.MiddleTop);
                }
                else
                {
                    Name = TextManager.Get("ToolType_"+ toolType.ToString());
                    label = new UILabel(this, Text(), new Point(-16, 12), UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Text, bold: false).Align(Aligns.MiddleRight) as UILabel;
                    label2 = new UILabel(this, "", new Point(16, 12), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Text, bold: false);
                    // The level line is filled from a random text in the group with the current
                    // level substituted in, and is rebuilt on each step.
                    label2.SetText(TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Items_Level", obj.GetItemLevel().ToString()));
                    bar = new Bar(this, new Point(0, 32), Bar.Color.Purple, 1f, 128, Bar.Background.Standard).Align(Aligns.MiddleTop) as Bar;
                    // The bar starts at the tool's current progress toward its next level.
                    bar.Set(obj.GetPercentToLevel());
                }
                new ThreeSlice(this, "UI/ThreeSlice", "reward_top", Point.Zero, parent.Offset.Width - 30).Align(Aligns.MiddleTop);
                
            }

            string Text()
            {
                return StringCache.GetAppend(points, " " + TextManager.Get("UI_Abbreviation_ExperiencePoints"));
            }

            public override bool Action()
            {
                if (obj == null)
                {
                    // Nothing to animate without a tool, so the section is done at once.
                    return true;
                }
                // Adjust how fast it moves based on the size of the change
                int speed = (int)MathHelper.Clamp((6 - Math.Abs(points) / 10f), 3, 6);
                framesSinceSound++;
                if (!finished && this.Root.Frames % speed == 0)
                {
                    // Each step moves about a twenty-first of what is left, at least 1 and at most
                    // 30: 100 points moves 4, 1000 moves 30, 5 moves 1. For any positive start
                    // this lands exactly on zero, since below 21 the step is 1.
                    int lost = (int)MathHelper.Clamp(points / 21f, 1, 30);
                    points-= lost;
                    // The XP is applied to the tool right away, so its level and bar progress
                    // change during the animation.
                    obj.GainToolXP(lost);
                    if (!finished)
                    {
                        // The sound plays at most once every 6 frames, however often steps happen.
                        if(framesSinceSound > 5)
                        {
                            SoundManager.Play("HeartPlop");
                            framesSinceSound = 0;
                        }
                        
                        label.SetText(Text());
                        label2.SetText(TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Items_Level", obj.GetItemLevel().ToString()));
                    }
                    if(points == 0)
                    {
                        finished = true;
                    }
                }
                // The bar is refreshed every frame from the tool, so it follows level-ups when
                // progress wraps round.
                bar.Set(obj.GetPercentToLevel());
                if (finished)
                {
                    label.Visible = false;
                    waitFrames++;
                }
                
                return waitFrames >= WAIT_AFTER_FINISHED_FRAMES;
            }
            public override bool CanClose()
            {
                return true;
            }
        }

        /// <summary>
        /// Pours grandmaster points into a progress bar that fills toward the current
        /// non-cumulative target and shows a full message once it is reached.
        /// </summary>
        class GrandmasterPointsSection : RewardSection
        {
            public string Name { get; private set; }
            bool finished = false;
            int points;
            /// <summary>
            /// Progress already made toward the target; raised by each step and capped at the
            /// target.
            /// </summary>
            int nonCumulativePointsPrior;
            UILabel label, label2;
            ToolLevel level;
            int waitFrames = 0;
            int framesSinceSound;
            Bar bar;
            public GrandmasterPointsSection(UIElementBase parent, int points, int nonCumulativePointsPrior) : base(parent, new Rectangle(0, 0, parent.Offset.Width, 40))
            {
                Align(Aligns.MiddleTop);
                this.points = points;
                this.nonCumulativePointsPrior = nonCumulativePointsPrior;
                
                Name = TextManager.Get("UI_Grandmaster_Reward");
                label = new UILabel(this, Text(), new Point(-16, 12), UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Text, bold: false).Align(Aligns.MiddleRight) as UILabel;
                label2 = new UILabel(this, TextManager.Get("UI_Grandmaster_Full"), new Point(16, 12), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Text, bold: false) { Visible = false };
                bar = new Bar(this, new Point(0, 32), Bar.Color.Blue, 1f, 128, Bar.Background.Standard).Align(Aligns.MiddleTop) as Bar;
                // The bar starts at the prior progress as a fraction of the target, e.g. 30 of 120
                // shows 0.25.
                bar.Set(nonCumulativePointsPrior / (float)GameStatePlayGame.saveData.PlayerData.grandmasterProgress.GetNonCumulativeRepTarget());

                new ThreeSlice(this, "UI/ThreeSlice", "reward_top", Point.Zero, parent.Offset.Width - 30).Align(Aligns.MiddleTop);

            }

            string Text()
            {
                return StringCache.GetAppend(points, " " + TextManager.Get("UI_Abbreviation_GrandmasterPoints"));
            }

            public override bool Action()
            {
                // Adjust how fast it moves based on the size of the change
                int speed = (int)MathHelper.Clamp((6 - Math.Abs(points) / 10f), 3, 6);
                framesSinceSound++;
                if (!finished && this.Root.Frames % speed == 0)
                {
                    // Same chunk rule as the tool experience section: a twenty-first of what is
                    // left, between 1 and 30.
                    int lost = (int)MathHelper.Clamp(points / 21f, 1, 30);
                    points -= lost;
                    // Progress is capped at the target, so points past the target still count down
                    // on the label but no longer fill the bar.
                    nonCumulativePointsPrior = Math.Min(nonCumulativePointsPrior + lost, GameStatePlayGame.saveData.PlayerData.grandmasterProgress.GetNonCumulativeRepTarget());
                    if (!finished)
                    {
                        // Sound plays at most once every 4 frames while many points remain, and on
                        // every step once fewer than 10 are left.
                        if (framesSinceSound > 3 || points < 10)
                        {
                            SoundManager.Play("HeartPlop");
                            framesSinceSound = 0;
                        }

                        label.SetText(Text());
                    }
                    if (points == 0)
                    {
                        finished = true;
                    }
                }
                bar.Set(nonCumulativePointsPrior / (float)GameStatePlayGame.saveData.PlayerData.grandmasterProgress.GetNonCumulativeRepTarget());
                // The full message appears as soon as progress reaches the target and is never
                // hidden again.
                if(nonCumulativePointsPrior >= GameStatePlayGame.saveData.PlayerData.grandmasterProgress.GetNonCumulativeRepTarget())
                {
                    label2.Visible = true;
                }
                if (finished)
                {
                    label.Visible = false;
                    waitFrames++;
                }

                return waitFrames >= WAIT_AFTER_FINISHED_FRAMES;
            }
            public override bool CanClose()
            {
                return true;
            }
        }

        /// <summary>
        /// Shows the reward items as pressable icons in a scrolling grid; each is moved to the
        /// player when pressed.
        /// </summary>
        class ItemSection: RewardSection
        {
            List<UIPickupableObject> objects;
            /// <summary>
            /// Holder sprites inside the scroll box, one per added item; items are placed on these,
            /// and the grid layout moves the holders.
            /// </summary>
            List<UISprite> circles;
            UIScrollableBox scrollable;
            public ItemSection(UIElementBase parent): base(parent, new Rectangle(0, 0, parent.Offset.Width, 0))
            {
                Align(Aligns.MiddleTop);
                new ThreeSlice(this, "UI/ThreeSlice", "reward_top", Point.Zero,parent.Offset.Width - 30).Align(Aligns.MiddleTop);
                objects = new List<UIPickupableObject>();
                circles = new List<UISprite>();
                // The scroll box is four rows of 48 pixels tall at most; AddItem shrinks it to fit
                // fewer rows.
                scrollable = new UIScrollableBox(this, new Rectangle(10, 12, Offset.Width - 18, 48 * 4), UINineSlice.Types.Invisible, true, false, 48, true, ScrollBar.Styles.Paper);
            }
            public override bool CanClose()
            {
                // Closable only once every item has been pressed and collected; until then the
                // whole animation pass waits.
                return objects.Count == 0;
            }
            public override bool Action()
            {
                // Items have nothing to animate, so this section is done as soon as its turn
                // comes.
                return true;
            }
            public void AddItem(int itemId, int starRating, int count = 1)
            {
                circles.Add(new UISprite(scrollable, "UI/Misc", "itemholder_reward", Point.Zero).Align(Aligns.MiddleTop) as UISprite);
                // The new item sits on the holder at index objects.Count, which is the holder
                // added just above while no item has been collected.
                objects.Add(
                    new UIPickupableObject(
                        
                        circles[objects.Count], 
                        new PickupableObject(LootManager.FullItemLookup[itemId])
                        {
                            StarRating = starRating
                        }, UIPickupableObject.Features.Pressable, CollectItem)
                    {
                        // A quantity number is drawn only for stacks bigger than one.
                        DrawQuantity = (count > 1) ? UIPickupableObject.NumberModes.Amount : UIPickupableObject.NumberModes.None,
                        Selectable = true
                    }.Align(Aligns.Middle) as UIPickupableObject);
                objects.Last().MaximiseStars();
                // The count is set on the UI object's item after it is built, and CollectItem
                // hands that count on to the player.
                objects.Last().PickupableObject.Count = count;
                int height = 0;
                // Holders are laid out in rows of three, 48 pixels apart: index i goes to column i
                // % 3 and row i / 3. One item is centred; two sit at x -24 and 24; three or more
                // use x -48, 0 and 48. With four items the fourth goes to (-48, 48).
                for (int i = 0; i < circles.Count; i++)
                {
                    int lowerCounter = i % 3;
                    int topCounter = (int)Math.Floor(i / 3f);

                    switch (circles.Count)
                    {
                        case 1:
                            circles[i].Offset.Location = new Point(0, topCounter * 48);
                            break;
                        case 2:
                            circles[i].Offset.Location = new Point(-24 + lowerCounter * 48, topCounter * 48);
                            break;
                        default:
                            circles[i].Offset.Location = new Point(-48 + lowerCounter * 48, topCounter * 48);
                            break;
                    }
                    // After the loop this holds the bottom edge of the last holder, which is on
                    // the lowest row.
                    height = circles[i].Offset.Bottom;
                }
                // The bottom edge is rounded to whole 48-pixel rows and clamped to between one and
                // four rows; a bottom of 140 gives 140 / 48 ≈ 2.92, rounded to 3 rows, or 144
                // pixels.
                scrollable.Offset.Height = MathHelper.Clamp((int)Math.Round(height / 48f) * 48, 48, 48 * 4);
                scrollable.Content.Offset.Height = scrollable.Offset.Height;
                // The scroll box sits 15 pixels in for up to 16 items and 10 pixels in beyond
                // that.
                scrollable.Offset.X = circles.Count <= 16 ? 15 : 10;
                // The section is 12 pixels taller than the scroll box, matching the box's 12-pixel
                // top offset.
                Offset.Height = 12+MathHelper.Clamp((int)Math.Round(height / 48f) * 48, 48, 48 * 4);
            }
            /// <summary>
            /// Press callback for an item icon; returns true only if the icon still belongs to an
            /// uncollected item, so a second press does nothing.
            /// </summary>
            private bool CollectItem(UIPickupableObject obj, bool inRing)
            {
                if (obj != null && objects.Contains(obj))
                {
                    // An item with this ID is credited through ChangeBrass with its count instead
                    // of being stored in the inventory.
                    if (obj.PickupableObject.UniqueID == BRASS_ID)
                    {
                        GameStatePlayGame.player.ChangeBrass(obj.PickupableObject.Count);
                    }
                    else
                    {
                        // A new copy of the item is stored with its count, so the UI object's own
                        // item can be cleared below.
                        GameStatePlayGame.player.StoreObject(new PickupableObject(obj.PickupableObject), true, false, obj.PickupableObject.Count);
                    }
                    // Removing the item from the list is what lets CanClose turn true once the
                    // last one is collected.
                    objects.Remove(obj);
                    obj.DrawStars = false;
                    obj.DrawQuantity = UIPickupableObject.NumberModes.None;
                    obj.PickupableObject = null;
                    // The icon's item is cleared and its features are removed, so it is left as an
                    // empty holder that can no longer be pressed.
                    obj.RemoveFeatures();
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Trailing wait used by the animated sections after their count ends.
        /// </summary>
        const int WAIT_AFTER_FINISHED_FRAMES = 60;
        /// <summary>
        /// Frames the finished popup waits before it asks for its root to close.
        /// </summary>
        const int WAIT_FINAL = 45;
        /// <summary>
        /// Item ID handled specially by CollectItem and AddItem.
        /// </summary>
        const int BRASS_ID = 842;
        UINineSlice nineSlice;
        ItemSection itemSection;
        FriendshipSection friendshipSection;
        StatSection statSection;

        /// <summary>
        /// Sections in the order they were added; this order sets both the vertical layout and the
        /// order of animation.
        /// </summary>
        List<RewardSection> sections;
        BrassDisplay brassDisplay;
        UILabel name;
        /// <summary>
        /// Set by the first close request; from then on Update runs the animation pass every frame.
        /// </summary>
        bool action = false;
        /// <summary>
        /// Y where the first section starts: 39 normally, 60 when the reward title is shown.
        /// </summary>
        int sectionStartY;

        bool finished = false;
        int countAutoFinish = 0;
        /// <summary>
        /// Index of the section whose Action is currently running.
        /// </summary>
        int countThroughtSections = 0;
        /// <summary>
        /// Latches once there are no items left to collect, so CloseOnAnyInput is set up only once.
        /// </summary>
        bool takenAllItems = false;
        /// <summary>
        /// Builds the paper background and header banner only; sections are added later through the
        /// Add methods.
        /// </summary>
        public GenericReward(UIElementBase parent, bool gathering = false, bool withRewardTitle = false) : base(parent, new Rectangle(0, 0, 172, 0), false)
        {
            // Main
            nineSlice = new UINineSlice(this, UINineSlice.Types.Paper_Reward, new Rectangle(0, 0, 172, 256)).Align(Aligns.Middle) as UINineSlice;
            // Y of the header banner; moves down 21 pixels, together with the section start, when
            // the title label is shown.
            int currentY = 11;
            sectionStartY = 39;
            if (withRewardTitle)
            {
                new UILabel(nineSlice, TextManager.Get("UI_RewardNoun"), new Point(0, 11), UILabel.TextHAlignments.Middle, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Text, bold: true).Align(Aligns.MiddleTop);

                currentY += 21;
                sectionStartY += 21;
            }

            // A gathering reward uses the red banner art.
            var header = new ThreeSlice(nineSlice, "UI/ThreeSlice", gathering ? "reward_banner_red" : "reward_banner", new Point(0, currentY), 196, null, 0, false, true).Align(Aligns.MiddleTop);
            name = new UILabel(header, "", new Point(0, 5), UILabel.TextHAlignments.Middle, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.HeaderLarge_Integral, bold: false).Align(Aligns.MiddleTop) as UILabel;
            PopupTextMessage.PlayPaperSound();
            sections = new List<RewardSection>();

            // Hidden until Update sees this root is current, at which point it shows with a drop
            // animation.
            Visible = false;
        }

        /// <summary>
        /// Picks the root layer: above a given root when one is passed, otherwise after the current
        /// roots are cleared if asked, otherwise as a new root straight away.
        /// </summary>
        public static GenericReward Create(bool addAfterRootsClosed = false, UIRoot rootToAppearAbove = null)
        {
            UIRoot root;
            if(rootToAppearAbove != null)
            {
                root = UIManager.Instance.InsertRootAbove(rootToAppearAbove);
            }
            else if (addAfterRootsClosed)
            {
                root = UIManager.Instance.AddNewRootAfterCurrentRootsCleared(false, true);
            }
            else
            {
                root = UIManager.Instance.AddNewRoot(false, true);
            }

            return new GenericReward(root).Align(Aligns.Middle) as GenericReward;
        }

        /// <summary>
        /// Adds an item to the one shared item section, creating it on first use; items added later
        /// all go into that first section, wherever it sits in the list.
        /// </summary>
        public GenericReward AddItem(int itemId, int starRating, int count = 1)
        {
            if(itemSection == null)
            {
                itemSection = new ItemSection(nineSlice);
                sections.Add(itemSection);
                
            }
            itemSection.AddItem(itemId, starRating, count);
            UpdateSections();
            // Brass display is created once, the first time the special ID is added.
            if(itemId == BRASS_ID && brassDisplay == null)
            {
                brassDisplay = BrassDisplay.CreateNormalPosition(Root);
            }
            return this;
        }

        /// <summary>
        /// Adds a new tool experience section each call and shows the chosen tool's name in the
        /// header.
        /// </summary>
        public GenericReward AddToolExperience(int points)
        {
            var section = new ToolExperienceSection(nineSlice, points);
            sections.Add(section);
            UpdateSections();
            name.SetText(section.Name);
            return this;
        }

        public GenericReward AddGrandmasterPoints(int pointsDelta, int initialNonCumulativePoints)
        {
            var section = new GrandmasterPointsSection(nineSlice, pointsDelta, initialNonCumulativePoints);
            sections.Add(section);
            UpdateSections();
            name.SetText(section.Name);
            return this;
        }

        /// <summary>
        /// The header shows the NPC's display name; each call adds a new section and the field
        /// keeps only the latest one.
        /// </summary>
        public GenericReward AddFriendship(ScriptSim_NPC sim, int oldHappiness)
        {
            friendshipSection = new FriendshipSection(nineSlice, sim, oldHappiness);
            sections.Add(friendshipSection);
            name.SetText(sim.DisplayName);
            UpdateSections();
            // Hooks the close event of the popup's root.
            Root.AfterClose += DialogueAfterFriendshipAdd;
            return this;
        }

        /// <summary>
        /// The header switches to the stat increase title, replacing any name set by earlier Add
        /// calls.
        /// </summary>
        public GenericReward AddStat(StatType stat, int newStat, int increasedBy)
        {
            statSection = new StatSection(nineSlice, stat, newStat, increasedBy);
            sections.Add(statSection);
            name.SetText(TextManager.Get("UI_StatIncrease_Title"));
            UpdateSections();
            Root.AfterClose += DialogueAfterFriendshipAdd;
            return this;
        }

        public GenericReward AddSecretCode(ScriptSimBase sim, List<int> code)
        {
            var section = new SecretCodeSection(nineSlice, sim, code);
            sections.Add(section);
            name.SetText(sim.DisplayName);
            UpdateSections();
            return this;
        }

        void DialogueAfterFriendshipAdd()
        {
        }
        /// <summary>
        /// The action runs when the popup's root closes, after the rest of the close sequence.
        /// </summary>
        public GenericReward AddActionOnClose(Action action)
        {
            Root.AfterClose += action;
            return this;
        }

        /// <summary>
        /// Stacks every section from sectionStartY in list order and sets the popup height to their
        /// total plus 16; with no title and one 40-pixel section the height is 39 + 40 + 16 = 95.
        /// </summary>
        void UpdateSections()
        {
            int currentY = sectionStartY;
            foreach (var section in sections)
            {
                section.Offset.Y = currentY;
                currentY += section.Offset.Height;
            }
            Offset.Height = currentY + 16;
            // The background is sized to match, so it grows with each added section.
            nineSlice.Offset.Height = Offset.Height;
        }
        protected override void Update()
        {
            // The popup stays hidden while another root is on top, and shows with a drop the first
            // frame it becomes current.
            if ((!OwnVisibleProperty) && Root.IsCurrentRootOrOverlay)
            {
                if(!Root.Animating)
                {
                    Root.AnimateRootDrop();
                }
                Visible = true;
            }
            // The animation pass runs only after a close request has set this flag.
            if (action)
            {
                Action();
            }
            if(!takenAllItems)
            {
                // With no item section this is true on the first frame, so any input then counts
                // as a close request and starts the animations.
                if(itemSection == null || itemSection.CanClose())
                {
                    takenAllItems = true;
                    Root.CloseOnAnyInput();
                }
            }
            // The header follows the selection: an item icon shows its item's name, or an empty
            // string once collected; a selected section shows its Name().
            if(Root.SelectedElement is UIPickupableObject)
            {
                var uiObj = Root.SelectedElement as UIPickupableObject;
                name.SetText(uiObj.PickupableObject == null ? "" : uiObj.PickupableObject.DisplayName);
            }
            else if(Root.SelectedElement is RewardSection)
            {
                var rewardSection = Root.SelectedElement as RewardSection;
                name.SetText(rewardSection.Name());
            }

            
            // Auto close starts once all items have been taken (when there is an item section) or
            // the animation pass has finished; the request is made on the 46th such frame.
            if ((itemSection != null && takenAllItems) || finished)
            {
                if (Root.IsCurrentRootOrOverlay)
                {
                    countAutoFinish++;
                    if(countAutoFinish > WAIT_FINAL)
                    {
                        Manager.RequestCloseRoot();
                    }
                    
                }
            }
        }

        /// <summary>
        /// Runs one step of the animation pass: the sections play strictly one at a time, each
        /// until its Action returns true.
        /// </summary>
        void Action()
        {
            if(!Root.IsCurrentRootOrOverlay)
            {
                return;
            }
            // Nothing animates while any section still refuses to close, in practice until every
            // item has been collected.
            foreach(var section in sections)
            {
                if(!section.CanClose())
                {
                    return;
                }
            }

            if(countThroughtSections < sections.Count)
            {
                // Do the next section
                if (sections[countThroughtSections].Action())
                {
                    countThroughtSections++;
                }
            }
            else
            {
                // Only set once every section has finished, so it is what finally lets
                // ReadyToCloseB allow the close.
                finished = true;
            }
        }

        /// <summary>
        /// The first close request does not close the popup: it cancels itself and starts the
        /// animation pass. Later requests are also cancelled until finished is set.
        /// </summary>
        protected override CloseStates ReadyToCloseB()
        {
            action = true;
            if (!finished)
            {
                return CloseStates.ManualHandlingCancelClose;
            }
            
            return CloseStates.CloseNow;
        }
    }
}
