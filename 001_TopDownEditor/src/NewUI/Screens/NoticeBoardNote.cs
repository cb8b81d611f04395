/*
 * Builds one notice board paper for a task, either as a small clickable note with random placement
 * or as an enlarged full-size copy shown in its own overlay root. The constructor stacks the
 * paper's contents top to bottom, accumulating a running height from each label's rendered height,
 * then sizes the element and its paper background to fit. Clicking a small note runs OpenFull,
 * which hides it and builds a full-size note that reuses the small note's paper type. Accepting
 * the full note hands the task to the player's notice board and closes the overlay. Closing or
 * backing out restores the small note and the layer of the root beneath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
    /// <summary>
    /// The small note and its full-size copy are separate instances that share the same task
    /// object.
    /// </summary>
    class NoticeBoardNote : UIElementBase
    {
        /// <summary>
        /// The paper background that all the note's content is parented to, so the pressed and
        /// hover nudge in Update moves the content along with it.
        /// </summary>
        private UINineSlice nineSlice;
        /// <summary>
        /// Set only for small notes; full-size notes have no press handling, and Update skips the
        /// nudge when this is null.
        /// </summary>
        private UIFeature_Pressable pressable;

        private NoticeboardTask task;
        /// <summary>
        /// The small note that opened this full-size copy, used only to copy its paper type; it is
        /// null for small notes.
        /// </summary>
        private NoticeBoardNote original;

        bool fullSize = false;

        /// <summary>
        /// Created lazily by AddItemBox, so a null value also tells the constructor that no item
        /// boxes were added and that no extra bottom space is needed.
        /// </summary>
        private List<UIElementBase> bottomBoxes;

        /// <summary>
        /// The starting width is 192 for full-size notes and is narrowed to 128 for small ones.
        /// rand may be null only when fullSize is true and original is given, because both random
        /// draws and the random paper pick are skipped in that case.
        /// </summary>
        public NoticeBoardNote(UIElementBase parent, Point baseOffset, NoticeboardTask task, Random rand, bool fullSize, NoticeBoardNote original = null)
            : base(parent, new Rectangle(baseOffset.X, baseOffset.Y, 192, 0), !fullSize)
        {
            this.fullSize = fullSize;

            this.original = original;
            

            if (!fullSize)
            {
                // Random horizontal jitter of 0 to 15 pixels, so small notes do not line up
                // exactly.
                Offset.X += rand.Next(16);
                Offset.Width = 128;

                pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.UI_Accept)) as UIFeature_Pressable;
                pressable.Clicked += OpenFull;
            }
            else
            {
                AddShadow(false);
            }
            this.task = task;

            UINineSlice.Types paperType;
            // A full-size copy takes its paper type from the small note, so its look matches
            // whatever random pick the small note got.
            if (original != null)
            {
                paperType = (UINineSlice.Types)original.nineSlice.TypeId;
            }
            else
            {
                if (task is NoticeboardFakeTask)
                {
                    paperType = UINineSlice.Types.NoticeBoard_Paper_Event;
                }
                else
                {
                    paperType = PaperTypes[rand.Next(PaperTypes.Length)];
                }
            }


            string noticeText;
            string taskDescText;
            string titleType;

            // Fake tasks show their notice board text as the main text and, when small, no
            // description. Real tasks show the task text, with the notice board text as the small
            // description and the display description when full size.
            if (task is NoticeboardFakeTask)
            {
                noticeText = task.GetNoticeboardText();
                taskDescText = fullSize ? task.GetDisplayDescription() : "";
                titleType = "paper_notice_event_title";
            }
            else
            {
                noticeText = task.GetTaskDisplayText();
                taskDescText = fullSize ? task.GetDisplayDescription() : task.GetNoticeboardText();
                // The replacement is repeated because one pass over three newlines leaves two. For
                // example, "\n\n\n" becomes "\n\n" after one pass and "\n" after the second.
                while (taskDescText.Contains("\n\n"))
                {
                    taskDescText = taskDescText.Replace("\n\n", "\n");
                }

                titleType = "paper_notice_title";
            }
            

            nineSlice = new UINineSlice(this, paperType, new Rectangle(0, 0, Offset.Width, 0), UINineSlice.Modes.FullSize, true, ScrollBar.Styles.Inventory).Align(Aligns.CenterHorizontal) as UINineSlice;

            // Running y position inside the paper, starting 20 pixels below its top edge.
            int currentHeight = 20;

            UILabel noticeTextLabel = new UILabel(nineSlice, "", new Rectangle(0, currentHeight, Offset.Width, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.darkblue, false, true) { LineHeight = 16 }.Align(Aligns.Top) as UILabel;
            noticeTextLabel.SetText(noticeText, false);

            // Each element's rendered height is added after it is created, so the next element
            // starts just below it.
            currentHeight += noticeTextLabel.RenderedHeight + 2;

            UIElementBase titleStrip = new ThreeSlice(nineSlice, "UI/ThreeSlice", titleType, new Point(0,currentHeight), nineSlice.Offset.Width-24, null, 0, false, true, TextStyleEnum.Title, true, false).Align(Aligns.Top);

            currentHeight += titleStrip.Offset.Height;

            if (fullSize)
            {
                currentHeight += 4;

                int taskTextPositionX = 16;
                int textBoundsWidth = Offset.Width - taskTextPositionX * 2;
                // The description is inset 16 pixels on both sides, which leaves 160 pixels of
                // text width inside the 192-pixel full note.
                UILabel taskDescLabel = new UILabel(nineSlice, "", new Rectangle(taskTextPositionX, currentHeight, textBoundsWidth, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.ManualNewline, TextStyleEnum.darkblue, false, true) { LineHeight = 16 };
                taskDescLabel.SetText(taskDescText, false);

                currentHeight += taskDescLabel.RenderedHeight + 4;
            }

            // The reward line is added only when the task has at least one reward, and it then
            // adds its rendered height to the running total.
            if (task.rewards != null && task.rewards.Count > 0)
            {
                UILabel rewardText = new UILabel(nineSlice, task.GetRewardText(), new Rectangle(0, currentHeight, 112, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.darkblue, false, true).Align(Aligns.Top) as UILabel;
                currentHeight += rewardText.RenderedHeight;
            }

            int minHeight = 52;
            // The height is never below 52 pixels, so a short note still has room for its top and
            // bottom decorations. Fake tasks get a further 16 pixels.
            int height = Math.Max(currentHeight, minHeight);
            if (task is NoticeboardFakeTask)
            {
                height += 16;
            }

            

            if (task.TaskGiverID > 0)
            {
                // The negative y places the task giver's avatar box 14 pixels above the top edge
                // of the paper.
                UIElementBase avatarBox = new UISprite(nineSlice, "UI/Misc", "avatarbox_notice", new Point(0, -14)).Align(Aligns.Top);
                new UISim(avatarBox, task.TaskGiverID, new Point(9, 4), false, UISim.Types.Avatar);
            }

            // Item boxes appear only on small notes. Request tasks add one box per item request
            // and skip other request kinds.
            if (!fullSize && task is NoticeboardItemWantedTask wantedTask)
            {
                AddItemBox(wantedTask.WantedItemID);
            }
            else if (!fullSize && task is NoticeboardLostItemTask lostTask)
            {
                AddItemBox(lostTask.LostItemID);
            }
            else if (!fullSize && task is NoticeboardRequestTask reqTask)
            {
                foreach (NoticeboardRequest req in reqTask.requests)
                {
                    if (req is ItemRequest ireq)
                        AddItemBox(ireq.UID);
                }
            }

            // The extra 12 pixels, added only when item boxes exist, make room for the boxes
            // aligned to the bottom. Full-size notes get 8 more below.
            Offset.Height = height + (bottomBoxes == null ? 0 : 12);

            if (fullSize)
            {
                Offset.Height += 8;
            }

            nineSlice.Offset.Height = Offset.Height;

            if (!fullSize)
            {
                // Small notes shorter than 140 pixels get a random downward shift of up to half
                // the shortfall. For example, a height of 100 gives an overflow of 40 and a shift
                // of 0 to 19. A note 140 or taller gives Next(0), which returns 0.
                int overFlow = Math.Max(0, 140 - Offset.Height);
                int randOffset = overFlow / 2;
                Offset.Y += rand.Next(randOffset);
            }
        }

        /// <summary>
        /// When this note's root closes, the root below is switched back to the root main layer,
        /// undoing the layer change made in OpenFull.
        /// </summary>
        protected override CloseStates ReadyToCloseB()
        {
            if (Manager.RootBelow != null)
                Manager.RootBelow.MainLayer = UIRoot.MainLayers.root;

            return CloseStates.Closed;
        }

        /// <summary>
        /// Adds an item icon box at the bottom of the paper, then re-centres all boxes 40 pixels
        /// apart. Two boxes land at -20 and 20, and three land at -40, 0 and 40.
        /// </summary>
        private void AddItemBox(int item)
        {
            if (bottomBoxes == null)
                bottomBoxes = new List<UIElementBase>();

            UIElementBase itemBox = new UISprite(nineSlice, "UI/Misc", "notice_item", new Point(0, 14)).Align(Aligns.Bottom);
            bottomBoxes.Add(itemBox);

            UIPickupableObject pickupable = new UIPickupableObject(itemBox, LootManager.FullItemLookup[item], false, false);
            pickupable.DrawQuantity = UIPickupableObject.NumberModes.None;
            pickupable.DrawStars = false;

            pickupable.Align(Aligns.Center);

            if (bottomBoxes.Count > 1)
            {
                int firstOffset = (bottomBoxes.Count - 1) * -20;
                for (int i = 0; i < bottomBoxes.Count; i++)
                {
                    bottomBoxes[i].Offset.X = firstOffset;
                    firstOffset += 40;
                }
            }
        }

        protected override void Update()
        {
            // While its root is current, a small note keeps that root on the root main layer.
            if (!fullSize && Root.IsCurrentRootOrOverlay)
            {
                    Root.MainLayer = UIRoot.MainLayers.root;
            }

            if (pressable != null)
            {
                // Pressing moves the paper up 1 pixel, hovering moves it down 1 pixel, and any
                // other state resets it to 0.
                nineSlice.Offset.Y = pressable.State == UIFeature_Pressable.States.Pressed ? -1 : pressable.State == UIFeature_Pressable.States.Hover ? 1 : 0;
            }
        }

        private void OpenFull()
        {
            // The small note is hidden while its full-size copy is open; ReturnFromDeeperRootB
            // shows it again.
            Visible = false;
            SoundManager.Play("RecipeCard-Activate");

            UIRoot root = Manager.AddNewRoot(false, true, false) as UIRoot;
            root.ClickOutsideAction = UIRoot.ClickOutsideActions.requestCloseRoot;
            root.CloseSound = "RecipeCard-Activate";

            // The board's root is raised to the main menu and overlay layer while the copy is
            // shown. ReadyToCloseB resets the layer of the root below when the overlay closes.
            Root.MainLayer = UIRoot.MainLayers.mainMenuAndOverlay;
            // Passing this as original lets the copy reuse the paper type, and passing a null
            // Random works because a full-size note with an original draws no random values.
            NoticeBoardNote note = new NoticeBoardNote(root, Point.Zero, task, null, true, this).Align(Aligns.Center) as NoticeBoardNote;

            
            string acceptHint = "UI_Accept";
            if (task is NoticeboardFakeTask fakeTask)
            {
                // Fake tasks pick between two accept hints by comparing their notice board text
                // with a fixed string. Other tasks keep UI_Accept.
                acceptHint = fakeTask.NoticeboardText == "Chickens missing" ? "UI_NoticeBoard_AddTask" : "UI_NoticeBoard_AddCalendar";

            }

            UIElementBase acceptButton = new UI_ControlHint(root, UIRoot.Corners.BottomRight, acceptHint, UIManagerBase.Actions.UI_Accept) { IgnoreParentPosition = false }.Align(Aligns.BottomCenter);
            acceptButton.Activated += () =>
            {
                // The task is handled and removed from the board's list before the small note is
                // destroyed and the overlay root is closed.
                GameStatePlayGame.player.ui_Noticeboard.HandleTask(task);
                GameStatePlayGame.player.ui_Noticeboard.RemoveFromList(task);
                Destroy();

                Root.SelectItemClosestToCursor(false);
                Root.Manager.RequestCloseRoot();
            };


            UI_ControlHint back = new UI_ControlHint(root, UIRoot.Corners.BottomRight, "UI_Back", UIManagerBase.Actions.UI_Exit) { IgnoreParentPosition = false }.Align(Aligns.BottomCenter) as UI_ControlHint;
            back.Activated += root.Manager.RequestCloseRoot;

            note.UpdatePosition(true);
            // Layout is forced first so Position is current. The bottom hint offset is then the
            // gap between the root's height and the note's bottom, negated, plus 27. For example,
            // a height of 360 and a bottom of 300 give -33.
            root.CentralBottomControlHintOffset = -(root.Offset.Height - note.Position.Bottom) + 27;
        }

        protected override void ReturnFromDeeperRootB()
        {
            Visible = true;
            
        }

        /// <summary>
        /// The pool of paper looks a real task can draw from at random. Fake tasks always use the
        /// event paper.
        /// </summary>
        private static readonly UINineSlice.Types[] PaperTypes = new[] { UINineSlice.Types.NoticeBoard_Paper_A, UINineSlice.Types.NoticeBoard_Paper_B, UINineSlice.Types.NoticeBoard_Paper_C, UINineSlice.Types.NoticeBoard_Paper_D, UINineSlice.Types.NoticeBoard_Paper_E, UINineSlice.Types.NoticeBoard_Paper_F, UINineSlice.Types.NoticeBoard_Paper_G, UINineSlice.Types.NoticeBoard_Paper_H, UINineSlice.Types.NoticeBoard_Paper_I };
    }
}
