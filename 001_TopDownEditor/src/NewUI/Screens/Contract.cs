/*
 * Shows a paper contract in its own UI root. The text is written onto a scrolling paper panel that
 * grows to fit it, with accept and decline stamp hints below the text. Choosing either hint
 * creates the `stamp` sprite, and that non-null field switches Update into a finishing branch:
 * input is disabled, and on decline the two stamp slots slide past each other. When the stamp
 * animation ends, the stamp sound plays, and after 60 frames (accept) or 180 frames (decline) the
 * root is closed and a new-item popup opens once. While `stamp` is null, Update only hides the
 * hints when they come near the bottom edge.
 */
using Microsoft.Xna.Framework;
using Microsoft.Win32;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;
using System;
using System.Linq;

namespace TopDownEditor.NewUI.Screens
{
    class Contract : UIElementBase
    {
        /// <summary>
        /// Adds a new root through UIManager and builds the contract as its child, so the screen is
        /// held only by the UI tree.
        /// </summary>
        public static new void Open(string text)
        {
            var root = UIManager.Instance.AddNewRoot(false, true);
            new Contract(root, text);
        }

        /// <summary>
        /// Starts at 64 and grows in Update by an increasing step held in contractAcceleration, up
        /// to the label height plus the space for the stamps.
        /// </summary>
        private float contractHeight = 64;
        private float contractAcceleration;

        private UILabel label;
        private UIElementBase nineSlice, accept, decline, acceptStamp, declineStamp;
        private UINineSlice letterScroller;
        private UISprite stamp;
        private bool declined;
        private bool playedSlideSound;
        private float declineLerp;
        /// <summary>
        /// Counts Update calls after the stamp stops animating; the value zero marks the one frame
        /// that plays the stamp sound.
        /// </summary>
        private int finishedFrames;
        /// <summary>
        /// Guards DisplayNewItem, which Update calls again on every frame after the frame threshold
        /// is reached.
        /// </summary>
        private bool displayedPopUp;

        private Contract(UIElementBase parent, string text) : base(parent)
        {
            var container = new UIEmpty(this, new Rectangle(0, 0, 280, 232)).Align(UIElementBase.Aligns.Center);

            letterScroller = new UINineSlice(container, UINineSlice.Types.Invisible, new Rectangle(0, 64, 272, 232), UINineSliceBase.Modes.Auto, true, ScrollBar.Styles.Paper).Align(UIElementBase.Aligns.Center) as UINineSlice;
            letterScroller.ScissorChildren = false;
            letterScroller.SnapToNotches = false;
            letterScroller.ScrollBar.ManuallySetVisibility = true;
            letterScroller.ScrollBar.AlwaysScrollWithSecondaryThumbstick = true;

            nineSlice = new UINineSlice(letterScroller, UINineSlice.Types.Paper_NewItem, new Rectangle(0, 0, 256, (int)contractHeight), default(UINineSliceBase.Modes), true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Center);
            nineSlice.ScissorChildren = true;
            
            // The label is inset 16 pixels on each side of the paper, so 256 - 32 gives a width of
            // 224.
            label = new UILabel(nineSlice, text, new Rectangle(16, 16, nineSlice.Offset.Width - 32, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Progressive, TextStyleEnum.NOTES);

            // The two stamp slots are placed below the label's rendered height at construction, 40
            // pixels apart (24 and 64 below the text).
            acceptStamp = new UISprite(nineSlice, "UI/Misc", "stamp_base", new Point(16, label.RenderedHeight + 24)).Align(UIElementBase.Aligns.TopLeft);
            declineStamp = new UISprite(nineSlice, "UI/Misc", "stamp_base", new Point(16, label.RenderedHeight + 64)).Align(UIElementBase.Aligns.TopLeft);

            accept = new UI_ControlHint(acceptStamp, new Point(32 + 6, 2), "UI_Accept", UIManagerBase.Actions.MenuAccept);
            decline = new UI_ControlHint(declineStamp, new Point(32 + 6, 2), "UI_Decline", UIManagerBase.Actions.MenuDecline);

            accept.Activated += Stamp;
            decline.Activated += DeclineStamp;

            accept.IgnoreParentPosition = false;
            decline.IgnoreParentPosition = false;

            SoundManager.Play("OpeningMenuPaper");
        }

        private void Stamp()
        {
          // The sprite's origin is its centre, so adding 16 to the slot's corner centres the stamp
          // on the 32-pixel slot base.
          stamp = new UISprite(nineSlice, "UI/Misc", "stamp", acceptStamp.Offset.Location + new Point(16)).Align(UIElementBase.Aligns.TopLeft) as UISprite;
          stamp.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
          stamp.AnimateIn(UIElementBase.AnimationTypes.Scale, 1.5f, 1, 0, false, null);
        }

        private void DeclineStamp()
        {
            declined = true;

            stamp = new UISprite(nineSlice, "UI/Misc", "stamp", declineStamp.Offset.Location + new Point(16)).Align(UIElementBase.Aligns.TopLeft) as UISprite;
            stamp.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
            stamp.AnimateIn(UIElementBase.AnimationTypes.Scale, 0.8f, 1, 0, false, null);
        }

        protected override void Update()
        {
            if (stamp != null)
            {
                letterScroller.ScrollBar.Disabled = DisabledValues.All;
                accept.Disabled = DisabledValues.All;
                decline.Disabled = DisabledValues.All;

                if (declined)
                {
                    // Maps animation progress to the slide amount: it stays 0 until AnimateLerp
                    // passes 1.75/3 (about 0.58) and reaches 1 at 2.75/3 (about 0.92). For
                    // example, 0.75 * 3 - 1.75 gives 0.5. It is held at 1 once the animation ends.
                    declineLerp = stamp.Animating ? 
                        MathHelper.Clamp(stamp.AnimateLerp * 3 - 1.75f, 0, 1) : 
                        1f;

                    // Plays the slide sound once, on the first frame the slots start to move.
                    if (!playedSlideSound && declineLerp > 0)
                    {
                        SoundManager.PlaySound("UI_Paper_Slide");
                        playedSlideSound = true;
                    }

                    // SmoothStep between the two original offsets swaps the slots: at 1 the accept
                    // slot sits where decline was, and decline sits where accept was.
                    acceptStamp.Offset.Y = (int)MathHelper.SmoothStep(acceptStamp.OriginalOffset.Y, declineStamp.OriginalOffset.Y, declineLerp);
                    declineStamp.Offset.Y = (int)MathHelper.SmoothStep(declineStamp.OriginalOffset.Y, acceptStamp.OriginalOffset.Y, declineLerp);
                }

                if (!stamp.Animating)
                {
                    if (finishedFrames == 0)
                        SoundManager.PlaySound("UI_Stamp");

                    finishedFrames++;

                    // Accept closes after 60 finished frames and decline after 180. Both
                    // conditions stay true on later frames, so RequestCloseRoot is called
                    // repeatedly, and only the displayedPopUp flag keeps the popup to one.
                    if (!declined && finishedFrames >= 60)
                    {
                        Manager.RequestCloseRoot();

                        DisplayNewItem();
                    }

                    if (declined && finishedFrames >= 180)
                    {
                        Manager.RequestCloseRoot();

                        DisplayNewItem();
                    }
                }
            }
            else
            {
                // Both hints use the decline hint's bottom edge, which sits lower than accept, so
                // they hide together when it comes within 32 pixels of the root's bottom.
                accept.Disabled = decline.Position.Bottom > Root.Position.Bottom - 32 ? DisabledValues.Hidden : 0;
                decline.Disabled = decline.Position.Bottom > Root.Position.Bottom - 32 ? DisabledValues.Hidden : 0;
            }

            // Expand the scrollable area depending on the size of the text
            var extraHeight = (64 + (64 / 2) + 16);
            
            // extraHeight is 64 + 32 + 16 = 112. With a 200-pixel label the target is 312, and the
            // height rises by 0.3, then 0.6, then 0.9 and so on per frame, clamped to the target.
            // The target is recomputed every frame, so the panel follows the label as it grows but
            // never shrinks.
            if (contractHeight < label.RenderedHeight + extraHeight)
            {
                contractAcceleration += 0.3f;
                contractHeight = Math.Min(label.RenderedHeight + extraHeight, contractHeight + contractAcceleration);
            }

            nineSlice.Offset.Height = (int)contractHeight;
        }

        private void DisplayNewItem()
        {
            if (displayedPopUp)
                return;

            // Builds the object shown in the popup; its name and description come from TextManager
            // keys passed as overrides.
            var gift = new PickupableObject()
            {
                UniqueID = -1,
                spriteIdx = 14801,
                StarRating = 0
            };

            var newItem = PopupTextMessage.OpenNewItem(
                gift,
                NewItemTypes.Item,
                "FirstPickup",
                count: 1,
                overrideName: TextManager.Get("Pickup_Kynseed"),
                overrideDescription: TextManager.Get("Pickup_KynseedDesc"));

            displayedPopUp = true;
        }
    }
}
