/*
 * Shows a gift box from a gift mail and drives its unwrapping. The box moves through three stages:
 * waiting and bobbing, shaking for 60 updates, then open. At that point the item is revealed and
 * stored for the player, the root is asked to close, and a popup suited to the item's pickup type
 * is shown. ReadyToCloseB ties the stages to closing, so the box cannot be dismissed before it has
 * opened.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using TopDownEditor;

namespace TopDownEditor.NewUI.Screens
{
    class MailGift : UIElementBase
    {
        enum Stages { Wait, Shake, Open }
        Stages stage;
        int stageFrame;
        GiftMail giftMail;
        UIElementBase giftSprite;
        UIPickupableObject pickupable;
        UILabel name;

        /// <summary>
        /// When forcedOnPlayer is set, the box waits with a label until the player tries to close
        /// it. Otherwise shaking starts immediately with the rattle sound.
        /// </summary>
        public MailGift(UIElementBase parent, GiftMail giftMail, bool forcedOnPlayer) : base(parent, false)
        {
            this.giftMail = giftMail;

            new UIEmpty(this, new Rectangle(0, 0, 128, 64)) .Align(Aligns.Center) .AddShadow (false);

            Root.SetCloseAnimation(Root.CloseAnimation, 1, 0);
            giftSprite = new UISprite(this, @"UI/MailBox", "gift") .Align(Aligns.Center);
            // The gift item is created at once but stays hidden until the Open stage.
            pickupable = new UIPickupableObject(this, giftMail.gift.GetItem(), false, false) { Visible = false, DrawQuantity = UIPickupableObject.NumberModes.None } .Align(Aligns.Center) as UIPickupableObject;
            name = new UILabel(this, TextManager.Get("UI_Mail_WaitGift"), new Point(0, 32), UILabel.TextHAlignments.Center) { Visible = false } .Align(Aligns.Center) as UILabel;

            if (forcedOnPlayer)
            {
                name.Visible = true;
                giftSprite.Shake(1);
                stage = Stages.Wait;
            }
            else
            {
                stage = Stages.Shake;
                SoundManager.Play("UI_Mail_Gift_Rattle");
            }
        }

        /// <summary>
        /// Closing from Wait starts the shake instead of closing. During Shake the close is
        /// refused. Only after Open may the root close.
        /// </summary>
        protected override CloseStates ReadyToCloseB()
        {
            switch (stage)
            {
                default:
                    SoundManager.Play("UI_Mail_Gift_Rattle");
                    stage = Stages.Shake;
                    return CloseStates.NotClosingOver;
                case Stages.Shake:
                    return CloseStates.NotClosingOver;
                case Stages.Open:
                    return CloseStates.ClosingOverAll;
            }
        }

        protected override void Update()
        {
            switch (stage)
            {
                case Stages.Wait:
                    // Bobs the box by at most 2 px around its original Y. The sine of frames*0.1
                    // repeats about every 63 updates.
                    giftSprite.Offset.Y = giftSprite.OriginalOffset.Y + (int)(Math.Sin(BaseGame.UpdateFrames * 0.1f) * 2);
                    break;
                case Stages.Shake:
                    // The counter is incremented first, so frames 1-2 give X +1, frames 3-5 give
                    // -1 and frame 6 gives +1 again. The box swaps sides every 3 updates.
                    stageFrame++;
                    giftSprite.Offset.X = stageFrame % 6 < 3 ? 1 : -1;
                    if (stageFrame >= 60)
                    {
                        SoundManager.Play("UI_Mail_Gift_Open");
                        stage = Stages.Open;
                        pickupable.Visible = true;
                        pickupable.Shake(1);
                        giftSprite.Visible = false;
                        // The close request is made here; ReadyToCloseB now returns ClosingOverAll
                        // because stage is already Open.
                        Manager.RequestCloseRoot();

                        GameStatePlayGame.player.StoreObject(pickupable.PickupableObject);
                        PickupType pickupType = LootManager.FullItemLookup[giftMail.gift.UID].typeOfPickup;
                        // Recipes and proverbs get their own popups and return early. Every other
                        // pickup type falls through to the generic new-item popup.
                        switch (pickupType)
                        {
                            case PickupType.RECIPE:
                                PopupTextMessage.OpenRecipe(RecipeManager.FindRecipe(pickupable.PickupableObject.Name));
                                return;
                            case PickupType.PROVERB:
                                int uniqueID = pickupable.PickupableObject.UniqueID;
                                PopupTextMessage.OpenProverb(LootManager.GetMasterItemEntryFromUID(uniqueID).DisplayDescription, LootManager.FullItemLookup[uniqueID]);
                                return;
                        }
                        PopupTextMessage.OpenNewItem(pickupable.PickupableObject, NewItemTypes.Item, "FirstPickup");
                    }
                    break;
            }
        }
    }
}
