/*
 * Lets the player hand items to an NPC for a task. A banner shows one SkillRequiredItem slot per
 * ItemRequest, and below it sits a grid limited to items the player holds that some request
 * accepts. ClickAction checks a clicked item against the requests and star ratings, gives it
 * through GiveItem, and launches a flying copy toward the matching slot. Update reparents each
 * flyer to the current root. When a flyer lands, Update refreshes the slot labels, bounces the
 * slot and destroys the flyer, and the root closes once every slot reports complete. ReadyToCloseB
 * holds the close while items are in flight and for 60 checks after completion. The chat is hidden
 * while the screen is open, then restored and told whether anything was given.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Inventory;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor.NewUI.Screens
{
    internal class Gifting_Tasks : UIElementBase
    {
        private UI_ObjectGrid grid;
        private UIElementBase originalConversationRoot;
        private Chat chat;
        private ScriptSim_NPC sim;
        private List<SkillRequiredItem> requiredItems;
        /// <summary>
        /// Each flying icon is paired with the pitch used for its landing sound.
        /// </summary>
        private List<KeyValuePair<UIPickupableObject, float>> flyingItems;
        private KeyValuePair<GameTask, List<ItemRequest>> task;
        private ThreeSlice banner;
        private MiniCentralItemInfo info;
        private bool justOpened;
        /// <summary>
        /// Set when every slot reports complete; together with framesAfterComplete it delays the
        /// close.
        /// </summary>
        private bool skillComplete;
        private int framesAfterComplete;
        /// <summary>
        /// Counts successful gives; AfterClose passes whether it is above zero to ReturnFromTask.
        /// </summary>
        private int itemsGiven;

        public static void Open( ScriptSim_NPC sim, Chat chat, KeyValuePair<GameTask, List<ItemRequest>> task )
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot( false, true, true, UIRoot.SoundSets.Normal );
            new Gifting_Tasks( root, sim, chat, task );
        }

        public Gifting_Tasks( UIElementBase parent, ScriptSim_NPC sim, Chat chat, KeyValuePair<GameTask, List<ItemRequest>> task ) : base( parent, new Rectangle( 0, 0, 0, 0 ) )
        {
            this.chat = chat;
            this.sim = sim;
            Align();
            flyingItems = new List<KeyValuePair<UIPickupableObject, float>>( 4 );

            DialogueBox? db = chat?.Conversation.DialogueBox;
            int button = 128;
            // The banner is anchored 19 pixels above the dialogue box, or above the origin when
            // there is no chat. Its initial width of 150 (128 + 22) is replaced further down.
            banner = new ThreeSlice( Root, "UI/ThreeSlice", "task_gifting", ( db != null ? db.Offset.Location : Point.Zero ) + new Point( 0, -19 ), button + 22, null, 0, false, true, TextStyleEnum.BannerTaskRequestItems, true, false );
            banner.Align( Aligns.BottomCenter ).AnimateIn( AnimationTypes.MoveDown, 1, 1 ).RenderQueuedTextBeforeThis = true;
            banner.LockColorToWhite = true;

            UIEmpty empty = new UIEmpty( banner, new Rectangle( 0, -2, 250, 50 ) ).Align( Aligns.BottomCenter ) as UIEmpty;
            requiredItems = new List<SkillRequiredItem>();
            List<int> filteredItems = new List<int>();
            this.task = task;
            foreach ( var item in task.Value )
            {
                // Slots are spaced 50 pixels apart: 0, 50, 100 for three requests.
                var q = new SkillRequiredItem( empty, new Point( requiredItems.Count * 50, 0 ) );
                q.SetItem( item, sim );
                requiredItems.Add( q );

                // The grid filter collects every item id the player owns at least one of that this
                // request accepts.
                foreach ( var entry in LootManager.FullItemLookup )
                {
                    if ( GameStatePlayGame.player.Inventory.GetItemIDCount( entry.Key ) > 0 && item.RequiresItem( entry.Key ) )
                    {
                        filteredItems.Add( entry.Key );
                    }
                }
            }
            empty.Offset.X = 8;
            empty.Offset.Width = requiredItems.Count * 50;
            // With three requests, the slot strip is 150 wide and the banner 214.
            banner.Offset.Width = empty.Offset.Width + 64;
            banner.Offset.Y = -64;

            int height = 1;
            // Rows: 3 above 10 items, 2 for 6 to 10 items, otherwise 1. Columns are 7 above 15
            // items, otherwise 5. A scroll bar appears only when items exceed columns times rows:
            // 16 items fit in 7x3=21 cells, 22 items do not.
            if ( filteredItems.Count > 10 )
            {
                height = 3;
            }
            else if ( filteredItems.Count > 5 )
            {
                height = 2;
            }
            var wid = filteredItems.Count > 15 ? 7 : 5;
            var usedScrollBar = filteredItems.Count > wid * height;

            // The panel measures 32+40 per column by 32+40 per row and is raised 10 pixels per
            // row, so 5 columns by 2 rows gives 232x112 at y -20.
            var losedd = new UINineSlice( this, UINineSlice.Types.Inventory, new Rectangle( 0, -height * 10, 32 + wid * 40, 32 + height * 40 ), UINineSliceBase.Modes.Normal, true, ScrollBar.Styles.Inventory ).Align( Aligns.BottomCenter );
            var bgRect = new Rectangle( 16, 16, wid * 40 - 20, height * 40 );

            var losedd3 = new UINineSlice( losedd, UINineSlice.Types.Invisible, bgRect, UINineSliceBase.Modes.Normal, true, ScrollBar.Styles.Inventory );
            // When a scroll bar is present, the grid is shifted 4 pixels left.
            grid = new UI_ObjectGrid( losedd3, new Point(usedScrollBar ? -4 : 0, 0), new Point( wid, height ), UIPickupableObject.Features.Pressable, ClickAction, FilterForItems.ANY ).Align( Aligns.Left ) as UI_ObjectGrid;

            grid.scrollBar.Offset.X -= 32;
            grid.SetSpecificItemsFilter( filteredItems );
            info = new MiniCentralItemInfo( losedd, new Point( 0, -32 ), false ).Align( Aligns.BottomCenter ) as MiniCentralItemInfo;
            info.ObjectGrid = grid;
            info.NoValidItemsText = TextManager.Get( "UI_Gifting_NoValidItem" );

            var quit = new UI_ControlHint( Root, UIRoot.Corners.BottomRight, "UI_Back", UIManagerBase.Actions.BButton );
            // In Chat mode or with no chat, Back closes only this root; otherwise it closes all
            // roots.
            if ( chat?.Mode == Chat.Modes.Chat || chat == null )
            {
                quit.Activated += Manager.RequestCloseRoot;
            }
            else
            {
                quit.Activated += Manager.RequestCloseAllRoots;
            }

            if ( chat != null )
            {
                chat.Visible = false;
                chat.Disabled = DisabledValues.Blocking;
            }
            // OnClose makes the hidden, blocked chat visible and usable again. AfterClose then
            // reports to the chat whether any item was given.
            Root.OnClose += () => { justOpened = false; if ( chat != null ) { chat.Visible = true; chat.Disabled = DisabledValues.Normal; }; };
            Root.AfterClose += () => { chat?.ReturnFromTask( itemsGiven > 0 ); };
        }

        /// <summary>
        /// Adds to filteredItems each item id that satisfies the cooking request and that the
        /// player owns at least one of.
        /// </summary>
        private void AddCookingRequestFilters( CookingRequestType cookingRequest, List<int> filteredItems, int? specificItemID, ItemTrait? itemTrait )
        {
            foreach ( var item in LootManager.FullItemLookup )
            {
                if ( NoticeboardCookingTask.IsCorrectTypeOfFood( item.Value.UniqueID, cookingRequest, item.Value, specificItemID, itemTrait ) && GameStatePlayGame.player.Inventory.GetItemIDCount( item.Value.UniqueID ) > 0 )
                {
                    filteredItems.Add( item.Value.UniqueID );
                }
            }
        }

        [Obsolete]
        private bool ItemValidForRequest( ItemRequest item, PickupableObject obj )
        {
            var ok = true;
            if ( item.CookingRequestType != null && !NoticeboardCookingTask.IsCorrectTypeOfFood( obj.UniqueID, item.CookingRequestType.Value, obj, item.CookingRequestSpecificItemID, item.HasTrait ) )
            {
                ok = false;
            }
            if ( item.UID > 0 && item.UID != obj.UniqueID )
            {
                ok = false;
            }
            if ( !ItemRequest.ItemMatchesRarity( item.Rarity, obj.UniqueID ) )
            {
                ok = false;
            }
            if ( item.ItemFilter != null && !Component_Inventory.MatchesFilter( obj.UniqueID, item.ItemFilter.Value ) )
            {
                ok = false;
            }
            if ( item.HasTrait != null )
            {
                var trait = ItemTraitManager.GetTraitInfoForItem( obj.UniqueID );
                if ( trait != null && !trait.itemTraits.Contains( item.HasTrait.Value ) )
                {
                    ok = false;
                }
            }
            if ( item.PickupType != null && obj.instancePickupType != item.PickupType.Value )
            {
                ok = false;
            }
            return ok;
        }

        private bool ClickAction( UIPickupableObject obj, bool inRing )
        {
            // An empty stack is refused. Otherwise the first request that accepts the item decides
            // the outcome.
            if ( obj.PickupableObject.Count == 0 )
            {
                return false;
            }
            foreach ( var item in requiredItems )
            {
                if ( item.ItemRequest.RequiresItem( obj.PickupableObject.UniqueID ) )
                {
                    // The item is accepted if its rating meets the requested rating, or if it has
                    // no star rating at all.
                    if ( obj.PickupableObject.StarRating >= item.ItemRequest.StarRating || !obj.PickupableObject.HasStarRating() )
                    {
                        if ( GiveItem( obj.PickupableObject ) )
                        {
                            ScriptedSequenceManager.Update();
                            GameStatePlayGame.player.ptm.Update( GameStatePlayGame.player.eventsController, true );
                            itemsGiven++;
                            // Given is read after GiveItem, so it already includes this item. The
                            // pitch runs from -0.4 toward 0: 1 of 4 gives -0.3 and 4 of 4 gives 0.
                            int given = item.ItemRequest.Given;
                            int count = item.ItemRequest.Count;
                            float pitch = -0.4f + ( ( (float)given / count ) * 0.4f );

                            // fly here
                            var uipo = new UIPickupableObject( UI_ObjectGrid.ItemRingRoot, new PickupableObject( obj.PickupableObject ) { Count = 1 }, false ) { DrawStars = false, DrawQuantity = UIPickupableObject.NumberModes.None, LockColorToWhite = true };
                            // A single-count copy starts at the clicked grid cell and is sent to
                            // the slot's position offset by -2.
                            uipo.Offset.Location = obj.Position.Location;
                            uipo.GoToOffset( item.Position.Location + new Point( -2 ), VectorMath.Move( VectorMath.AngleBetween( item.Position.Location.ToVector2(), obj.Position.Location.ToVector2() ), 4 ) );
                            flyingItems.Add( new KeyValuePair<UIPickupableObject, float>( uipo, pitch ) );

                            // The grid's displayed count drops by one to match the item removed
                            // from the inventory.
                            grid.UpdateQuantities( -1 );
                            SoundManager.PlaySound( "Inventory-ItemFly" );

                            // Returns false while this request is still short and the NPC still
                            // waits for its UID, and returns true otherwise.
                            if ( !HasGivenEnoughItems( obj.PickupableObject ) && sim.WaitingForItem( item.ItemRequest.UID ) )
                            {
                                return false;
                            }
                            return true;
                        }
                        // A rejected give shakes the slot's quantity. A rating that is too low
                        // shakes both the slot and the clicked item.
                        item.Quantity.Shake( 1, ShakeModes.IgorGoing );
                        return false;
                    }

                    item.Pickupable.Shake( 1 );
                    obj.Shake( 1 );
                    return false; // too low quality
                }
            }
            return false;
        }

        /// <summary>
        /// Each call made while complete counts one frame, so closing is refused until 60 calls
        /// after completion.
        /// </summary>
        protected override CloseStates ReadyToCloseB()
        {
            if ( flyingItems.Count > 0 )
            {
                return CloseStates.CannotClose;
            }
            if ( skillComplete && framesAfterComplete < 60 )
            {
                framesAfterComplete++;
                return CloseStates.CannotClose;
            }
            return CloseStates.OK;
        }

        protected override void Update()
        {
            if ( !justOpened && Root.Visible )
            {
                justOpened = true;
            }
            var hadDone = false;
            foreach ( var flyingItem in flyingItems )
            {
                // Flyers are moved onto whichever root is current so they remain drawn above it.
                if ( flyingItem.Key.Root != Manager.CurrentRoot )
                {
                    flyingItem.Key.SetParent( Manager.CurrentRoot );
                }
                if ( !flyingItem.Key.GoingToTargetOffset )
                {
                    // A landed flyer refreshes the labels, which may request the close. It then
                    // bounces the nearby slot, is destroyed and plays the landing sound at its
                    // stored pitch.
                    UpdateQuantityLabels( true );
                    BounceRequiredItem( flyingItem.Key.Position.Location, flyingItem.Key.PickupableObject );
                    hadDone = true;
                    flyingItem.Key.Destroy();
                    SoundManager.Play( "Inventory-ItemLand", 1, flyingItem.Value );
                }
            }
            if ( hadDone )
            {
                // Landed flyers are removed after the loop, because the list cannot change during
                // the foreach.
                flyingItems.RemoveAll( ( KeyValuePair<UIPickupableObject, float> f ) => { return !f.Key.GoingToTargetOffset; } );
            }
        }

        /// <summary>
        /// The NPC is asked to react with ForceTask. Only if it accepts is the task notified and
        /// one item of that id and rating removed; a refusal removes nothing.
        /// </summary>
        private bool GiveItem( PickupableObject obj )
        {
            if ( sim.ReactToGift( obj, out _, true, ScriptSim_NPC.ReactMode.ForceTask ) )
            {
                if ( task.Key != null )
                {
                    task.Key.OnGiftRecievedFromUI( obj.GetItemLookup(), obj.StarRating );
                }
                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating( obj.UniqueID, obj.StarRating );
                return true;
            }
            return false;
        }

        private bool HasGivenEnoughItems( PickupableObject obj )
        {
            // A completed task, or a completed linked noticeboard task, counts as enough.
            // Otherwise the first request with this exact UID decides by Given == Count. If no
            // request matches, for example one matched by category, the result is false.
            if ( task.Key != null && ( task.Key.IsCompleted || ( task.Key.noticeboardTask != null && task.Key.noticeboardTask.Completed ) ) )
            {
                return true;
            }
            foreach ( var item in task.Value )
            {
                if ( item.UID == obj.UniqueID )
                {
                    return item.Given == item.Count;
                }
            }

            return false;
        }

        private void UpdateQuantityLabels( bool closeIfComplete )
        {
            GameStatePlayGame.player.ptm.Update( GameStatePlayGame.player.eventsController, true );
            // Completion requires every slot to report true, and an empty slot list counts as
            // complete. The non-short-circuit & still evaluates both operands.
            var complete = true;
            foreach ( var item in requiredItems )
            {
                if ( !item.UpdateQuantityLabels( sim, task.Key ) )
                {
                    complete = false;
                }
            }
            if ( closeIfComplete & complete )
            {
                skillComplete = true;
                Manager.RequestCloseRoot();
            }
        }

        private void BounceRequiredItem( Point closestTo, PickupableObject andChangeToNewObjectIfInvisible )
        {
            foreach ( var item in requiredItems )
            {
                // Slots within 16 pixels of the landing point shake. A slot that is empty or
                // hidden is shown with the landed item.
                if ( Vector2.Distance( item.Position.Location.ToVector2(), closestTo.ToVector2() ) < 16 )
                {
                    item.Pickupable.Shake( 1, ShakeModes.IgorGoing );
                    if ( item.Pickupable.PickupableObject == null || !item.Visible )
                    {
                        item.Pickupable.PickupableObject = andChangeToNewObjectIfInvisible;
                        item.Visible = true;
                    }
                }
            }
        }
    }
}
