/*
 * Shows a bottom-centre stack of popups for collected items and containers and for special events
 * such as autosaves. Callers queue a popup through one of the AddBlock overloads. Each Update of
 * the collection then drops at most one queued block into the visible stack. A drop happens only
 * 15 updates or more after the previous one, and only while no level transition, renderer
 * transition or wake sequence is running. Visible blocks sit in blocks, oldest first, and each
 * block places itself 32 pixels above the index before it. Blocks that turn invisible are detached
 * and kept in a pool, which GetBlock reuses before building new ones.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.NewUI.Overlays
{    
    /// <summary>
    /// Serves as anchor and parent for the ItemBlock children; it ignores the mouse.
    /// </summary>
    class ItemCollection : UIElementBase
    {
        /// <summary>
        /// None marks item blocks. The AddBlock overload taking a Specials value is the only one
        /// that runs the duplicate check.
        /// </summary>
        public enum Specials { None, Autosaved, EventDiscovered, NPCInfo, NewTask, ShopDelivery, ItemInfo, GenericLoot, PerkPoint };

        /// <summary>
        /// Blocks on screen, oldest first; a block's position in this list is its slot index.
        /// </summary>
        List<ItemBlock> blocks;
        /// <summary>
        /// Initialised blocks waiting to drop in; order matters because Update scans it from the
        /// end.
        /// </summary>
        List<ItemBlock> blocksToAdd;
        /// <summary>
        /// Detached blocks kept for reuse by GetBlock.
        /// </summary>
        List<ItemBlock> pool;

        /// <summary>
        /// Updates left before another queued block may drop; set to 15 on each drop and counted
        /// down in Update.
        /// </summary>
        int waitForBlock;

        /// <summary>
        /// Shared by every collection: the updates left in which another pickup sound continues the
        /// rising pitch. RepeatPickupSound resets it to 180 and each Update decrements it.
        /// </summary>
        static int PickupCounter;
        /// <summary>
        /// Pitch of the last pickup sound, carried between calls so that rapid pickups climb toward
        /// 1.
        /// </summary>
        static float PickupPitch;

		int lastDropFrame;
		/// <summary>
		/// True for 60 update frames after a block was queued or dropped; queuing counts even when
		/// a duplicate special is discarded.
		/// </summary>
		public bool BlockDroppedRecently { get { return lastDropFrame > BaseGame.UpdateFrames - 60; } }
		
        /// <summary>
        /// The starting offset is overwritten on the first Update, which repositions the collection
        /// every frame.
        /// </summary>
        public ItemCollection(UIElementBase root) : base(root, new Rectangle(0, -64, 0, 0), false)
        {
            IgnoreMouseover = true;
            pool = new List<ItemBlock>(8);
            blocks = new List<ItemBlock>(8);
            blocksToAdd = new List<ItemBlock>(8);

            Align(Aligns.BottomCenter);
        }

        protected override void Update()
        {
            Offset.X = 8;
            // Gamepad display mode lifts the stack to -132, otherwise -96; an open chat root
            // overrides both with -148 so the stack clears it.
            Offset.Y = UIManagerBase.GamepadDisplayMode ? -132 : -96;
            foreach(UIRoot root in Manager.Roots)
            {
                if(root.Tag == "TAG_CHAT")
                {
                    Offset.Y = -132 - 16;
                }
            }
            UpdatePosition(true);

            bool destroyed = false;
            // Indexes are assigned before vanished blocks are removed, so a block above a vanished
            // one moves to its lower slot on the next update.
            for (int i = 0; i < blocks.Count; i++)
            {
                blocks[i].SetIndex(i, blocks.Count);
                if (!blocks[i].Visible)
                {
                    blocks[i].SetParent(null);
                    pool.Add(blocks[i]);
                    destroyed = true;
                }
            }

            if (destroyed)
            {
                // Removal waits until after the loop so that the list is not changed while it is
                // being indexed.
                blocks.RemoveAll(b => { return !b.Visible; });
            }

            // At most one block drops per update, and only once the spacing counter has reached
            // zero and no transition or wake sequence is in progress.
            if (waitForBlock == 0 && !GameStatePlayGame.levelTransitioning && !Renderer.Instance.Transitioning && !GameStatePlayGame.IsWakeSequence && blocksToAdd.Count > 0)
            {
                // Scans from the newest queued block backwards and drops the first one allowed, so
                // a block held for a good time lets older unrestricted ones go ahead. Example:
                // with the queue [item, held autosave] during combat, the autosave is skipped and
                // the item drops.
                for (int i = blocksToAdd.Count - 1; i >= 0; i--)
                {
                    ItemBlock block = blocksToAdd[i];
                    if (!block.DelayUntilGoodTime || GoodTimeForBlock())
                    {
                        // Given the current count, the new block takes the topmost slot.
                        block.DropIn(blocks.Count);
                        blocks.Add(block);
                        blocksToAdd.Remove(block);
                        // Because the decrement below runs in the same update, the next drop can
                        // happen 15 updates later.
                        waitForBlock = 15;
						lastDropFrame = BaseGame.UpdateFrames;
                        break;
                    }
                }
            }

            if(waitForBlock > 0)
            {
                waitForBlock--;
            }

            // Counts down the window in which RepeatPickupSound keeps raising the pitch.
            PickupCounter = Math.Max(0, PickupCounter - 1);
        }
        
		/// <summary>
		/// Extra conditions checked only for blocks queued with DelayUntilGoodTime: no renderer
		/// transition, no combat, no current or pending UI root, no cutscene and no minigame.
		/// </summary>
		bool GoodTimeForBlock()
		{
			if (Renderer.Instance.Transitioning) { return false; }
			if (GameStatePlayGame.combat.Active) { return false; }
			if (UIManagerBase.Instance.HasCurrentRootOrRootToAdd) { return false; }
			if (GameStatePlayGame.CutsceneMode) { return false; }
            if (GameStatePlayGame.player.minigameMode != MinigameMode.NONE) { return false; }
            return true;
		}
		
        /// <summary>
        /// Takes the most recently pooled block and reattaches it to this collection, or builds a
        /// new one; either way the caller must Init it before queuing.
        /// </summary>
        ItemBlock GetBlock()
        {
            ItemBlock block;
            if (pool.Count > 0)
            {
                block = pool[pool.Count - 1];
                pool.Remove(block);
                block.SetParent(this);
            }
            else
            {
                block = new ItemBlock(this);
            }

            return block;
        }

        /// <summary>
        /// Queues an item popup; a count other than 1 appears as a suffix, such as "Name x3". No
        /// duplicate check is made.
        /// </summary>
        public void AddBlock(PickupableObject obj, bool basicNotificationSound = false, int count = 1)
        {
            ItemBlock block = GetBlock();
            block.Init(obj, null, basicNotificationSound, count);
            blocksToAdd.Add(block);
			lastDropFrame = BaseGame.UpdateFrames;
        }

        /// <summary>
        /// Queues a container popup whose text comes from its contents unless customMessage is
        /// given.
        /// </summary>
        public void AddBlock(ItemContainer container, string customMessage = null, bool basicNotificationSound = false)
        {
            ItemBlock block = GetBlock();
            block.Init(container, blocks.Count, customMessage, basicNotificationSound);
            blocksToAdd.Add(block);
			lastDropFrame = BaseGame.UpdateFrames;
		}

        /// <summary>
        /// sim is the related id: an NPC for NPCInfo or an item for ItemInfo. Only those two
        /// specials use it.
        /// </summary>
        public void AddBlock(Specials special, bool delayUntilGoodTime, string text = null, int sim = -1)
        {
            ItemBlock block = GetBlock();
            block.Init(special, delayUntilGoodTime, text, sim);
            AddBlockToListIfNotDuplicate(block);
        }
        
        /// <summary>
        /// Discards a notification whose text and special match any block already shown or still
        /// queued, so a repeated message appears only once at a time.
        /// </summary>
        void AddBlockToListIfNotDuplicate(ItemBlock block)
        {
            if (IsBlockInList(block, blocks))
            {
                block.Destroy();
            }
            else if (IsBlockInList(block, blocksToAdd))
            {
                block.Destroy();
            }
            else
            {
                blocksToAdd.Add(block);
            }
            // Set even when the block is discarded.
            lastDropFrame = BaseGame.UpdateFrames;
        }

        bool IsBlockInList(ItemBlock block, List<ItemBlock> list)
        {
            foreach (ItemBlock b in list)
            {
                // Arbitrary criteria - 2 notifications in a row cannot have the same text AND special type
                if (b.Text == block.Text && b.Special == block.Special)
                {
                    return true;
                }
            }
            return false;
        }

        class ItemBlock : UIElementBase
        {
            enum Types { Item, Notification };

            public Specials Special { get; private set; }
            public bool DelayUntilGoodTime { get; private set; }
			public string Text { get { return nameLabel.RawText; } }

            /// <summary>
            /// When true, an item block plays the notification sound instead of the rising pickup
            /// sound.
            /// </summary>
            bool basicNotificationSoundForItem;
            Types type;

            int index;
            /// <summary>
            /// Once past START_FADING_TIME updates, the block is already animating out.
            /// </summary>
            public bool Finished { get { return frames > START_FADING_TIME; } }
            /// <summary>
            /// True for item, book and container blocks, and lets SetIndex push the oldest one out
            /// early when the stack is crowded. Notifications set it false and always run their
            /// full time.
            /// </summary>
            bool canDisappearEarly;

			UISprite objSprite;
			UILabel nameLabel;
            /// <summary>
            /// Created the first time an NPCInfo block with an id needs a portrait, then reused.
            /// </summary>
            UISim sim;

            ThreeSlice slice;
            UISprite[] stars;

            /// <summary>
            /// Updates since DropIn; these drive the fade and exit timing.
            /// </summary>
            int frames;

            /// <summary>
            /// Unrounded vertical position and its velocity, kept so the slide toward the slot
            /// stays smooth even though Offset.Y is an int.
            /// </summary>
            float y;
            float velocity;

            /// <summary>
            /// Builds every child once; the Init overloads only toggle and retarget them, so pooled
            /// blocks can be reinitialised without rebuilding.
            /// </summary>
            public ItemBlock(UIElementBase parent) : base(parent)
            {
                int width = 128;
                slice = new ThreeSlice(this, "UI/ThreeSlice", "item_collect_name", new Point(0, 13), width);
				objSprite = new UISprite(this, 0, new Point(6, 0), SpriteTypes.Expanded);
				nameLabel = new UILabel(slice, "", new Point(27, -5), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Center, int.MaxValue, UILabel.WriteStyles.FlatSmallUIComicFont);
                
                // Five star sprites 12 pixels apart; Init shows a leading run of them.
                stars = new UISprite[5];
                for (int i = 0; i < 5; i++)
                {
                    stars[i] = new UISprite(this, "UI/Misc", "item_collect_star", new Point(21 + 8 + i * 12, -1));
                }

                Align(Aligns.BottomCenter);
            }

            public void Init(PickupableObject obj, string customMessage = null, bool basicNotificationSound = false, int count = 1)
            {
                type = Types.Item;
                Special = Specials.None;
                basicNotificationSoundForItem = basicNotificationSound;
                nameLabel.SetText(customMessage == null ? (count == 1 ? obj.DisplayName : string.Format("{0} x{1}", obj.DisplayName, count)) : customMessage);
                objSprite.SetSprite(obj.spriteIdx, SpriteTypes.Expanded);
                // Shows the first StarRating stars: a rating of 3 lights stars 0 to 2, and any
                // rating above 5 lights all five.
                for (int i = 0; i < 5; i++)
                {
                    stars[i].Visible = i < obj.StarRating;
                }
                objSprite.Visible = true;
                if (sim != null)
                {
                    sim.Visible = false;
                }
                
                canDisappearEarly = true;
                DelayUntilGoodTime = false;
                // Left hidden while it waits in the queue.
                Visible = false;
            }

            public void Init(Book book, int index, string customMessage = null)
            {
                nameLabel.SetText(customMessage == null ? TextManager.Get("UI_Collection_BookCollected") : customMessage);
                objSprite.SetSprite(44281, SpriteTypes.Expanded);
                for (int i = 0; i < 5; i++)
                {
                    stars[i].Visible = false;
                }
                objSprite.Visible = true;
                if (sim != null)
                {
                    sim.Visible = false;
                }
                
                canDisappearEarly = true;
                DelayUntilGoodTime = false;
                Visible = false;
            }

            public void Init(Specials special, bool delayUntilGoodTime, string customMessage = null, int relatedId = -1)
            {
                type = Types.Notification;
                Special = special;
                switch (special)
                {
                    case Specials.NPCInfo:
                        nameLabel.SetText(customMessage);
                        break;
                    case Specials.ShopDelivery:
                        nameLabel.SetText(customMessage);
                        objSprite.SetAnimation("UI/Icons", "autosave", true);
                        break;
							
                    case Specials.EventDiscovered:
						nameLabel.SetText(customMessage);
						objSprite.SetAnimation("UI/Icons", "autosave", true);
                        break;
                    case Specials.GenericLoot:
                        nameLabel.SetText(customMessage);
                        objSprite.SetAnimation("UI/Icons", "bag", true);
                        break;
                    case Specials.Autosaved:
                        nameLabel.SetText(TextManager.Get("UI_Autosave"));
                        objSprite.SetAnimation("UI/Icons", "autosave", true);
                        break;
                    case Specials.PerkPoint:
                        nameLabel.SetText(customMessage);
                        objSprite.SetAnimation("UI/Icons", "autosave", true);
                        break;
                    case Specials.ItemInfo:
                        nameLabel.SetText(customMessage);
                        // relatedId must be a key of FullItemLookup here.
                        objSprite.SetSprite(LootManager.FullItemLookup[relatedId].spriteIdx, SpriteTypes.Expanded);
                        break;
                    case Specials.NewTask:
						nameLabel.SetText(customMessage);
						objSprite.SetAnimation("UI/Icons", "autosave", true);
						break;
                }

                for (int i = 0; i < 5; i++)
                {
                    stars[i].Visible = false;
                }

                // An NPC with a known id is shown as a sim portrait in place of the icon.
                if(special == Specials.NPCInfo && relatedId >= 0)
                {
                    objSprite.Visible = false;
                    if (sim == null)
                    {
                        sim = new UISim(this, relatedId, new Point(3, -1));
                    }
                    else
                    {
                        sim.SetSim(relatedId);
                    }
                    sim.Visible = true;
                }
                else
                {
                    objSprite.Visible = true;
                    if (sim != null)
                    {
                        sim.Visible = false;
                    }
                }
                canDisappearEarly = false;
                DelayUntilGoodTime = delayUntilGoodTime;
                Visible = false;
            }

            public void Init(ItemContainer container, int index, string customMessage = null, bool basicNotificationSound = false)
            {
                type = Types.Item;
                basicNotificationSoundForItem = basicNotificationSound;
                // The label key is built from the container's contents value.
                nameLabel.SetText(customMessage == null ? TextManager.GiveMeTextFromSingleLineGroup("BottleContent" + container.contents.ToString()) : customMessage);
                objSprite.SetSprite(container.GetInventorySprite().UID, SpriteTypes.Expanded);
                for (int i = 0; i < 5; i++)
                {
                    stars[i].Visible = false;
                }
                objSprite.Visible = true;
                if (sim != null)
                {
                    sim.Visible = false;
                }
                DelayUntilGoodTime = false;
                canDisappearEarly = true;
                Visible = false;
            }

            public void DropIn(int index)
            {
                frames = 0;
                this.index = index;
                // The background fits the text plus 34 pixels, with a minimum of 80: a 30-pixel
                // label gives 80, and a 100-pixel label gives 134.
                slice.Offset.Width = Math.Max(nameLabel.RenderedWidth + 34, 80);
                // Starts exactly at its slot, so the slide in Update has no distance to cover; the
                // drop animation supplies the entrance.
                y = TargetY();
                Offset.Y = (int)TargetY();
                AnimateIn(AnimationTypes.Drop, 1f, 1f, 0f);
                // Item blocks without the basic flag use the rising pickup sound; every other
                // block picks a sound by its Special.
                if (type == Types.Item && !basicNotificationSoundForItem)
                {
                    RepeatPickupSound();
                }
                else
                {
                    switch (Special)
                    {
                        case Specials.GenericLoot:
                            SoundManager.Play("PickUpLoot");
                            break;
                        case Specials.EventDiscovered:
                            SoundManager.Play("DiscoverOtherEvent");
                            break;
                        default:
                            SoundManager.Play("UI_Notification");
                            break;
                    }
                }
                UpdatePosition(true);
            }

            public void SetIndex(int index, int maxIndex)
            {
                this.index = index;
                // This applies to the oldest block when five or more are listed and it has settled
                // near the bottom (Offset.Y above -16). In that case frames jumps past
                // START_MOVING_AWAY_TIME, so the block takes the faster exit on its next update.
                // Example: five quick item pickups push the first one out once it sits at slot 0.
                if(canDisappearEarly && index == 0 && maxIndex >= 5 && Offset.Y > -16)
                {
                    frames = 100000;
                }
            }

            float TargetY()
            {
                // Slot 0 sits at the anchor and each higher index 32 pixels above it: index 3
                // targets -96.
                return index * -32;
            }

            const int START_FADING_TIME = 300;
            /// <summary>
            /// Timings in updates: fading starts after 300, and the faster exit starts after 600.
            /// </summary>
            const int START_MOVING_AWAY_TIME = START_FADING_TIME * 2;
            protected override void Update()
            {
                frames++;

                // From update 601 on, AnimateOut gets 10 instead of 2; the forced jump in SetIndex
                // also lands in this branch.
                if (frames > START_MOVING_AWAY_TIME)
                {
                    AnimateOut(AnimationTypes.Rise, 10f, -2f);
                }
                else if (frames > START_FADING_TIME)
                {
                    AnimateOut(AnimationTypes.Rise, 2f, -2f);
                }
                
                // Eases y toward the slot for the current index, so blocks slide down as older
                // ones leave.
                y = VectorMath.VelocityMove(y, TargetY(), ref velocity, 0.2f, float.MaxValue);
                Offset.Y = (int)y;
                UpdatePosition(true);
            }
        }

        /// <summary>
        /// Plays the pickup sound at pitch 0 when the last one was more than 180 collection updates
        /// ago. Otherwise the pitch moves 10% of the way to 1, giving 0, 0.1, 0.19, 0.271 for a
        /// quick run. Each call restarts the 180-update window.
        /// </summary>
        internal static void RepeatPickupSound()
        {
            if (PickupCounter == 0)
            {
                PickupPitch = 0f;
            }
            else
            {
                PickupPitch = MathHelper.Lerp(PickupPitch, 1f, 0.1f);
            }
            SoundManager.Play("PickUp", 1f, PickupPitch);
            PickupCounter = 180;
        }
    }
}
