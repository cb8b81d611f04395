/*
 * Runs a gift-picking screen on its own UI root for an NPC, an animal or an interactable object.
 * Each static Open overload creates the root and a private constructor, and both constructors go
 * through Init. Init picks an inventory configuration and item filter, builds the UIInventory and
 * passes this screen to it through SetGiftNPC or SetGeneralGifting. Gift takes a chosen item id
 * and star rating and branches on which target field is set. The finished flag makes Gift and
 * Cancel act only once, and Update then closes the root. A supplied conversation is moved onto the
 * gifting root on the first visible Update and moved back before the root closes.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Inventory;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor.NewUI.Screens
{
    internal class Gifting : UIElementBase
    {
        public enum Specials
        {
            Normal,
            OfferingBowl
        }

        /// <summary>
        /// Set as the root's Tag by the NPC and animal Open overloads; the object overload leaves
        /// the Tag unset.
        /// </summary>
        public const string TAG = "GIFTING";

        /// <summary>
        /// Guards the one-time reparenting of the conversation, which waits until the screen is
        /// first visible.
        /// </summary>
        private bool firstUpdate;

        private DialogueConversation conversation;
        private Chat newChat;
        /// <summary>
        /// Set once a gift or a cancel has been handled; after that Gift returns true without
        /// acting and Cancel returns early.
        /// </summary>
        private bool finished;
        /// <summary>
        /// Non-null only when a conversation was passed in; Update, Gift and Cancel use it as the
        /// test for moving the conversation and as the parent to restore.
        /// </summary>
        private UIRoot originalConversationRoot;

        private ScriptSim_NPC sim;
        private InteractableObject interactable;
        private ScriptSim_Animal animal;
        private UIInventory inventory;

        public static void Open( ScriptSim_NPC sim, DialogueConversation conversation = null, Chat newChat = null )
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot( false, true, true, UIRoot.SoundSets.Normal );
            root.Tag = TAG;

            if ( conversation != null )
            {
                conversation.Visible = true;
                conversation.Disabled = DisabledValues.Normal;
                // Chooses the dialogue key: "Chat_AnotherGift" if this NPC already received a gift
                // today, otherwise "Chat_Gift".
                if ( sim.GiftReceivedForDay )
                {
                    conversation.SetText( "Chat_AnotherGift", DialogueConversation.Modes.CustomSingle, false, DialogueBox.Colors.Neutral );
                }
                else
                {
                    var data = sim.GiftRequestData;
                    conversation.SetText( "Chat_Gift", DialogueConversation.Modes.CustomSingle, false, DialogueBox.Colors.Neutral );
                }
                conversation.BlockEnding();
            }

            new Gifting( root, sim, conversation, newChat, null );
        }

        public static void Open( ScriptSim_Animal sim )
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot( false, true, true, UIRoot.SoundSets.Normal );
            root.Tag = TAG;

            new Gifting( root, null, null, null, sim );
        }

        public static void Open( InteractableObject obj )
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot( false, true, true, UIRoot.SoundSets.Normal );

            new Gifting( root, obj );
        }

        private Gifting( UIElementBase parent, InteractableObject obj ) : base( parent, false )
        {
            Init( null, null, null, null, obj );
        }

        private Gifting( UIElementBase parent, ScriptSim_NPC sim, DialogueConversation conversation, Chat newChat, ScriptSim_Animal animal ) : base( parent, false )
        {
            Init( sim, conversation, newChat, animal, null );
        }

        private void Init( ScriptSim_NPC? sim, DialogueConversation? conversation, Chat? newChat, ScriptSim_Animal? animal, InteractableObject? obj )
        {
            var cancelHint = new UI_ControlHint( Root, UIRoot.Corners.BottomRight, "UI_Cancel", UIManagerBase.Actions.BButton );
            cancelHint.Activated += Cancel;

            // The default configuration is NPCGifting. A ShopPlinth object switches it to
            // ShopStall and looks up its linked shop, and any other object switches it to
            // OfferingBowl.
            var config = UIInventory.Configurations.NPCGifting;
            Shop? shop = null;
            if ( obj?.type == InteractType.ShopPlinth )
            {
                var clearHint = new UI_ControlHint( Root, UIRoot.Corners.BottomRight, "UI_GoodsStore_ClearPlinth", UIManagerBase.Actions.YButton );
                // The clear hint closes every root and then resets the stall's plinth through
                // SetShopPlinth.
                clearHint.Activated += () => { Manager.RequestCloseAllRoots(); obj.stall.SetShopPlinth( -1, 0, 1, 1, false ); };
                config = UIInventory.Configurations.ShopStall;
                shop = obj.GetLinkedShop();
            }
            else if ( obj != null )
            {
                config = UIInventory.Configurations.OfferingBowl;
            }

            // Both branches differ only in the shop argument. The filter is chosen as follows: an
            // object supplies its own filter, a sheep takes FOOD|FISH|MEAT, other animals take
            // FOOD, the priest NPC takes ANY and other NPCs take GIFTS. With no object and no
            // animal, sim must be non-null here.
            if ( shop != null )
            {
                inventory = new UIInventory( Root, config, shop, null, UIManagerBase.Instance.Game, largePreviewBox: false, filter: obj != null ? obj.GetRelevantFilterForItems() : ( animal != null ? ( animal.animalType == AnimalType.Sheep ? ( FilterForItems.FOOD | FilterForItems.FISH | FilterForItems.MEAT ) : FilterForItems.FOOD ) : ( sim.IsNPC( NPCLookup.Priest ) ? FilterForItems.ANY : FilterForItems.GIFTS ) ) );
            }
            else
            {
                inventory = new UIInventory( Root, config, (Shop)null, null, UIManagerBase.Instance.Game, largePreviewBox: false, filter: obj != null ? obj.GetRelevantFilterForItems() : ( animal != null ? ( animal.animalType == AnimalType.Sheep ? ( FilterForItems.FOOD | FilterForItems.FISH | FilterForItems.MEAT ) : FilterForItems.FOOD ) : ( sim.IsNPC( NPCLookup.Priest ) ? FilterForItems.ANY : FilterForItems.GIFTS ) ) );
            }
            if ( obj == null)
            {
                inventory.AddMainInventoryTabs( UIInventory.AddTabsModes.Gift );
            }
            else
            {
                inventory.AddMainInventoryTabs( UIInventory.AddTabsModes.Gift );
                // Every path adds the Gift tabs; objects may also get the offering bowl graphic or
                // seed greying.
                if ( obj.type == InteractType.OfferingPlinth )
                {
                    inventory.AddOfferingBowlGraphic();
                }
                if ( obj.type == InteractType.FarmableArea )
                {
                    // For a farmable area, every SEED item that the growable cannot plant is
                    // greyed in the grid. Picking one still reaches Gift, which rejects it with a
                    // pop-up.
                    foreach ( var item in LootManager.FullItemLookup )
                    {
                        if ( item.Value.typeOfPickup == PickupType.SEED && !obj.growable.CanPlantThis( item.Key ) )
                        {
                            inventory.ObjectGrid.AddColorOverride( item.Key, UIGridBase.Colors.Greyed );
                        }
                    }
                }
            }
            if ( sim != null )
            {
                inventory.SetGiftNPC( sim, this );
            }
            else
            {
                // Without an NPC, the inventory's vertical offset is zeroed unless the target is
                // an offering plinth.
                if ( obj == null || obj.type != InteractType.OfferingPlinth )
                {
                    inventory.Offset.Y = 0;
                }
                inventory.SetGeneralGifting( this );
            }

            interactable = obj;
            this.sim = sim;
            this.animal = animal;
            this.newChat = newChat;
            if ( conversation != null )
            {
                originalConversationRoot = conversation.Root;
            }
            this.conversation = conversation;

            Root.AfterClose += Closed;
        }

        private void Closed()
        {
        }

        protected override void Update()
        {
            // The conversation is reparented onto this root with its parent position ignored, then
            // sent behind its siblings so the inventory draws over it.
            if ( !firstUpdate && Visible )
            {
                if ( originalConversationRoot != null )
                {
                    conversation.SetParent( Root );
                    conversation.IgnoreParentPosition = true;
                    conversation.UpdatePosition( true );
                    conversation.Parent.SendChildToBack( conversation );
                }
                firstUpdate = true;
            }

            // Slides the conversation's first child down one pixel per frame until it is 12 below
            // its original offset. Starting at the original offset, this takes 12 frames.
            if ( conversation != null && conversation.children[0].Offset.Y < conversation.children[0].OriginalOffset.Y + 12 )
            {
                conversation.children[0].Offset.Y++;
            }

            // The close is requested only while this root is current or an overlay, so a
            // background root is not closed.
            if ( Root.IsCurrentRootOrOverlay && finished )
            {
                Manager.RequestCloseRoot();
            }
        }

        /// <summary>
        /// Returns true on every path. Only the out-of-season case returns without setting
        /// finished, which leaves the screen open for another pick.
        /// </summary>
        public bool Gift( int item, int rating )
        {
            if ( finished )
            {
                return true;
            }
            if ( interactable != null && interactable.type == InteractType.FarmableArea && !interactable.growable.CanPlantThis( item ) )
            {
                PopUpBoxPrefab.PopUpSimpleText( "UI_Gifting_OutOfSeason", null, null, 0, UIRoot.ClickOutsideActions.JustClose , 180 );
                return true;
            }
            // For an animal, one item of that id and rating is removed first. Item 470 opens
            // Rename once the root has closed; any other item is eaten with its star rating.
            if ( animal != null )
            {
                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating( item, rating );
                if ( item == 470 )
                {
                    Root.AfterClose += () => { Rename.Open( GameStatePlayGame.saveData.PlayerData.GetAnimal( animal.UniqueID ), animal, true ); };
                }
                else
                {
                    animal.ReactToEating( new PickupableObject( (ItemLookup)item ) { StarRating = rating } );
                }
                GameStatePlayGame.player.ptm.Update( GameStatePlayGame.player.eventsController );
                Manager.RequestCloseRoot();
                finished = true;
            }
            else if ( interactable != null )
            {
                // A shop plinth hands off to StallQuantityCost without removing the item here. An
                // inspecting gadget reacts to an unrated copy, sets the cooldown to 24 and closes.
                // Any other object consumes one item, and the root is then closed by Update
                // through finished.
                if ( interactable.type == InteractType.ShopPlinth )
                {
                    StallQuantityCost.Open( interactable, item, rating, true );
                }
                else if ( interactable.type == InteractType.InspectingGadget )
                {
                    interactable.ReactToItem( new PickupableObject( (ItemLookup)item ) );
                    GameStatePlayGame.saveData.PlayerData.InspectingCooldown = 24;
                    Manager.RequestCloseRoot();
                }
                else
                {
                    GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating( item, rating );
                    interactable.ReactToItem( new PickupableObject( (ItemLookup)item ) { StarRating = rating } );
                }
                finished = true;
            }
            else
            {
                // GiftAccept is deferred to AfterClose so it runs once this root is gone. Before
                // that, the conversation is returned to its original root so it survives the
                // close.
                Root.AfterClose += () => { Chat.GiftAccept( item, rating, sim, conversation, newChat ); };
                if ( originalConversationRoot != null )
                {
                    conversation.SetParent( originalConversationRoot );
                    conversation.IgnoreParentPosition = false;
                }
                Manager.RequestCloseRoot();
                finished = true;
            }
            return true;
        }

        /// <summary>
        /// The Cancel hint's handler. It defers newChat.GiftCancel to AfterClose, restores the
        /// conversation's parent and closes; once finished, it does nothing.
        /// </summary>
        private void Cancel()
        {
            if ( finished )
            {
                return;
            }
            if ( newChat != null )
            {
                Root.AfterClose += () => { newChat.GiftCancel(); };
            }
            if ( originalConversationRoot != null )
            {
                conversation.SetParent( originalConversationRoot );
                conversation.IgnoreParentPosition = false;
            }
            Manager.RequestCloseRoot();
            finished = true;
        }
    }
}
