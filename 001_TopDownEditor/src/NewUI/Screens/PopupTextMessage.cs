/*
 * Builds modal paper-style popups for signposts, proverbs, generic notes, recipes, new items, stat
 * increases, gathering level-ups, bottled items and tool level-ups, each on its own UIRoot. Every
 * public method starts with CreateRoot, then builds a tree of holders, nine-slice paper, ribbons,
 * labels and sprites under it. Many labels are first built with NullParent so their RenderedWidth
 * or RenderedHeight can size the containers, and are only then moved in with SetParent. Container
 * heights are set last, from the measured text. Sounds and follow-up actions hang on the root's
 * OnFirstUpdate, OnCloseRequested and AfterClose events; the methods that return the root let
 * callers attach more.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor.NewUI.Screens
{
	/// <summary>
	/// Stateless factory: each call creates a fresh root and element tree and keeps no reference to
	/// it, so closing and cleanup are left to the root and its UI manager.
	/// </summary>
	internal static class PopupTextMessage
	{
        //
        // Signposts
        //
        public static void OpenSignpost(InteractableObject objToInteract)
        {
            // Default CreateRoot, so any input, cancel or a click outside closes the signpost.
            UIRoot root = PopupTextMessage.CreateRoot(true);

            // The paper starts at 256x128 in Grow mode and is centred; its padded inner size gives
            // the label its initial wrapping area before the paper is shrunk to fit.
            UINineSlice paper = (UINineSlice)new UINineSlice(root, UINineSlice.Types.Inventory_Wooden, new Rectangle(0, 0, 256, 128), UINineSlice.Modes.Grow, false, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.MiddleCenter);
            // The label is a child of the paper and is sized from the paper's padded area as it
            // stands now, so the text wraps against the 256-wide starting paper.
            UILabel text = new UILabel(paper, objToInteract.GetMessage(), new Rectangle(0, 0, paper.WidthSubPadding, paper.HeightSubPadding), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Basic, false, true);

            // The paper is resized to the rendered text plus 32 on each axis, about 16 per side;
            // for example, text rendered at 200x40 gives a 232x72 paper.
            paper.Offset.Width = text.RenderedWidth + 32;
            paper.Offset.Height = text.RenderedHeight + 32;
        }

        //
        // Proverbs
        //
        public static void OpenProverb(string text, PickupableObject pickupableObject)
        {
            // Closes on any input like the other paper messages.
            UIRoot root = PopupTextMessage.CreateRoot(true);

            // The name label has no parent yet so it can be measured before the holder exists. Its
            // text comes from the item that LootManager maps to this pickupable's UniqueID.
            UILabel name = (UILabel)new UILabel(UIElementBase.NullParent, LootManager.FullItemLookup[LootManager.GetItemForProverb(pickupableObject.UniqueID)].Name, new Microsoft.Xna.Framework.Point(0, 15), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Proverb, true, null, true).Align(UIElementBase.Aligns.TopCenter);
            // Holder width is the name width plus 16, but at least 128; a name rendered 150 wide
            // gives 166.
            int width = Math.Max(name.RenderedWidth + 16, 128);
            // The description wraps at a fixed 99-pixel width with 16-pixel lines, starting 40
            // down, below the banner and name. It is also unparented so its height can be measured
            // first.
            UILabel description = (UILabel)new UILabel(UIElementBase.NullParent, text, new Rectangle(2, 40, 99, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Proverb, false, true) { LineHeight = 16 }.Align(UIElementBase.Aligns.TopCenter);

            // Holder height is the description height plus 80 (48 for the header area and 32 of
            // margin), with 144 as the minimum; a 48-high description gives 128, so 144 is used.
            UIElementBase holder = new UIEmpty(root, new Rectangle(0, 0, width, Math.Max(description.RenderedHeight + 48 + 32, 144))).Align(UIElementBase.Aligns.MiddleCenter);

            // The paper fills the whole holder because it takes the holder's size after the holder
            // has been sized from the measured text.
            UINineSlice paper = new UINineSlice(holder, UINineSlice.Types.Proverb, new Rectangle(Point.Zero, holder.Offset.Size), UINineSlice.Modes.Grow, false, ScrollBar.Styles.Inventory);
            UIElementBase banner = new UILabel(paper, TextManager.Get("UI_Popup_Proverb"), new Rectangle(0, 0, 96, 64), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Proverb, false, true).Align(UIElementBase.Aligns.TopCenter);
            // The measured labels join the paper only now, because the paper they belong to could
            // not be built until their sizes were known.
            name.SetParent(paper);
            description.SetParent(paper);

            // The negative Y places the item holder sprite above the paper's top edge.
            UIElementBase icon = new UISprite(paper, "UI/Misc", "itemholder_proverb", new Point(0, -43)).Align(UIElementBase.Aligns.TopCenter);
            int proverbSprite = pickupableObject.GetProverbSprite();
            // The proverb's own sprite is nested inside the holder sprite and centred on it.
            UIElementBase icon2 = new UISprite(icon, proverbSprite, Point.Zero).Align(UIElementBase.Aligns.MiddleCenter);

            // Ribbon
            UIElementBase banner2 = new ThreeSlice(holder, "UI/ThreeSlice", "proverb_banner", new Point(-5, holder.Offset.Height), 29, null, 0, true, false).Align(UIElementBase.Aligns.TopRight);
            // The ribbon animates in with PopOutDown; the other arguments are timing settings
            // passed straight to AnimateIn.
            banner2.AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 0.75f, 1f, 0f, false);

            // The paper sound plays once now and again when closing is requested. The discovery
            // sound plays at the same moment as the opening one.
            PlayPaperSound();
            root.OnCloseRequested += PlayPaperSound;
            SoundManager.Play("DiscoverProverb", 1f, 0f, 0, SoundManager.Types.DoNotModulate);
        }

        //
        // General paper message
        //
        public static UIRoot OpenGeneric(string title, string content, bool seasonalStyle, int optionalSprite, bool dimLowerRoots = true)
        {
            // Returns the root so callers can attach their own close handlers or change its
            // settings.
            UIRoot root = PopupTextMessage.CreateRoot(true);
            // Lets a caller keep the screens underneath undimmed; the default dims them.
            root.DimLowerRoots = dimLowerRoots;

            // The seasonal flag only switches the paper art. The holder starts 16 high and gets
            // its real height once all content has been laid out.
            UIElementBase holder = new UINineSlice(root, seasonalStyle ? UINineSlice.Types.Paper_LargeHolidayRecipe : UINineSlice.Types.Paper_LargeRecipe, new Rectangle(0, 0, 320, 16), UINineSlice.Modes.Grow, true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.MiddleCenter);

            // y is a running layout cursor: each element is placed at y, then y moves past its
            // height plus an 8-pixel gap. For example, a 20-high title takes y from 8 to 36, a
            // 32-high icon takes it to 76, and 60-high content takes it to 144, which becomes the
            // holder height.
            int y = 8;
            UILabel titleLabel;
            titleLabel = new UILabel(holder, title, new Rectangle(0, y, 320, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Basic, true, true).Align(UIElementBase.Aligns.TopCenter) as UILabel;
            y += titleLabel.RenderedHeight + 8;

            // Any value of -1 or below means no icon, and the cursor skips that step.
            if (optionalSprite > -1)
            {
                UIElementBase icon = new UISprite(holder, optionalSprite, new Point(0, y), SpriteTypes.NoScale).Align(UIElementBase.Aligns.TopCenter);
                y += icon.Offset.Height + 8;
            }

            // Content is inset 16 on the left and wraps at 288, which leaves 16 on each side of
            // the 320-wide holder.
            UILabel contentLabel = new UILabel(holder, content, new Rectangle(16, y, 288, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Basic, false, true);
            y += contentLabel.RenderedHeight + 8;
            // The height is set only after every element has moved the cursor, so the paper ends 8
            // below the content.
            holder.Offset.Height = y;

            // When the player's ShopBought is not -1, the shop book opens after this popup has
            // fully closed, so the two screens do not overlap.
            if (GameStatePlayGame.player.ShopBought != -1)
            {
                root.AfterClose += GameStatePlayGame.player.ShowShopBook;
            }

            return root;
        }

        //
        // Recipe
        //
        public static UIRoot OpenRecipe(CraftableRecipe recipe)
        {
            // Closes on any input; the root is returned so callers can chain further behaviour.
            UIRoot root = PopupTextMessage.CreateRoot(true);

            // The result name is measured unparented so its width can size the card before the
            // card exists.
            UILabel name = (UILabel)new UILabel(UIElementBase.NullParent, recipe.GetResultName(), new Point(0, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Notice, true, null, true).Align(UIElementBase.Aligns.TopCenter);
            // Card width is the name width plus 32, with 124 as the minimum; a 110-wide name gives
            // 142.
            int width = Math.Max(name.RenderedWidth + 32, 124);
            // The description wraps 20 narrower than the card and starts 75 down, below the ribbon
            // and the ingredient row.
            UILabel description = (UILabel)new UILabel(UIElementBase.NullParent, recipe.GetResultDescription(), new Rectangle(0, 75, width - 20, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Proverb, false, true) { LineHeight = 16 }.Align(UIElementBase.Aligns.TopCenter);

            // Height is the description height plus 88, with 128 as the minimum; a 64-high
            // description gives 152.
            UIElementBase holder = new UIEmpty(root, new Rectangle(0, 0, width, Math.Max(description.RenderedHeight + 88, 128))).Align(UIElementBase.Aligns.MiddleCenter);

            UINineSlice paper = new UINineSlice(holder, UINineSlice.Types.Paper_Recipe, new Rectangle(Point.Zero, holder.Offset.Size), UINineSlice.Modes.Grow, false, ScrollBar.Styles.Inventory);
            // The ribbon is 44 wider than the card, so it overhangs both sides.
            UIElementBase ribbon = new ThreeSlice(holder, "UI/ThreeSlice", "banner_recipe", new Point(0, 53), width + 44, null).Align(UIElementBase.Aligns.TopCenter);
            UIElementBase underRibbon = new UISprite(holder, "UI/Misc", "recipe", new Point(0, 9)).Align(UIElementBase.Aligns.TopCenter);
            UIElementBase icon = new UISprite(holder, "UI/Misc", "itemholder_proverb", new Point(0, -28)).Align(UIElementBase.Aligns.TopCenter);

            // The name is centred on the ribbon. The description goes on the holder, not the
            // paper, so its 75 offset is measured from the holder.
            name.SetParent(ribbon);
            description.SetParent(holder);

            // The result sprite sits inside the item holder sprite that was placed above the card.
            int resultSprite = recipe.GetResultSprite();
            UIElementBase icon2 = new UISprite(icon, resultSprite, Point.Zero).Align(UIElementBase.Aligns.MiddleCenter);

            // Always draws exactly three ingredient sprites, at X offsets -30, 0 and 30 from
            // centre, so itemsToCombo must hold at least three entries that are all keys in
            // FullItemLookup.
            for (int i = 0; i < 3; i++)
            {
                new UISprite(holder, LootManager.FullItemLookup[recipe.itemsToCombo[i]].spriteIdx, new Point(-30 + i * 30, 23)).Align(UIElementBase.Aligns.TopCenter);
            }

            // The paper sound plays on open and again when closing is requested; the page pickup
            // sound is layered on top at open time.
            PlayPaperSound();
            root.OnCloseRequested += PlayPaperSound;
            SoundManager.PlaySound("PagePickup", 1f);
            return root;
        }

        //
        // New item!
        //
        public static UIRoot OpenNewItem(PickupableObject pickupableObject, NewItemTypes type, string sound = null, int count = 1, bool showAddedBlock = true, string overrideName = null, string overrideDescription = null)
        {
            // Closes on any input. The returned root lets callers add more AfterClose or
            // OnFirstUpdate handlers.
            UIRoot root = PopupTextMessage.CreateRoot(true);

            // The holder starts at 160x128, shifted 16 down from centre to leave room for the
            // banner and icon above it. Only its height is adjusted later.
            UIElementBase holder = new UIEmpty(root, new Rectangle(0, 16, 160, 128)).Align(UIElementBase.Aligns.MiddleCenter);

            UINineSlice paper = new UINineSlice(holder, UINineSlice.Types.Paper_NewItem, new Rectangle(Point.Zero, holder.Offset.Size), UINineSlice.Modes.Grow, false, ScrollBar.Styles.Inventory);
            // overrideName replaces the display name only when it is not null; an empty string
            // still replaces it.
            UILabel name = (UILabel)new UILabel(UIElementBase.NullParent, overrideName ?? pickupableObject.DisplayName, new Point(0, 10), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Notice, true, null, true).Align(UIElementBase.Aligns.TopCenter);

            // The banner art depends on whether the type is Tool. Its width is the name width plus
            // 90 or the holder width plus 12, whichever is larger; a 100-wide name gives max(190,
            // 172) = 190.
            UIElementBase banner = new ThreeSlice(holder, "UI/ThreeSlice", type == NewItemTypes.Tool ? "banner_newtool" : "banner_newitem", new Point(0, -8), Math.Max(name.RenderedWidth + 90, holder.Offset.Width + 12), null).Align(UIElementBase.Aligns.TopCenter);
            banner.AnimateIn(UIElementBase.AnimationTypes.PopOutUp, 0.75f, 1f, 0f, false);
            // The name is measured before the banner exists, because the banner's width depends on
            // it; only then is it parented to the banner.
            name.SetParent(banner);
            // Like the name, overrideDescription wins whenever it is not null. The description is
            // 28 down on the paper and wraps at the paper's padded width.
            UILabel description = (UILabel)new UILabel(paper, overrideDescription ?? pickupableObject.DisplayDescription, new Rectangle(0, 28, paper.WidthSubPadding, 64), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Info, false, true) { LineHeight = 16 }.Align(UIElementBase.Aligns.TopCenter);

            // The strip under the banner is 88 narrower than the banner, so it tracks the banner
            // width.
            new ThreeSlice(holder, "UI/ThreeSlice", "paper_newtool", new Point(0, 31), banner.Offset.Width - 88, null).Align(UIElementBase.Aligns.TopCenter);
            UIElementBase icon = null;
            // The item holder art is chosen by type and parented to the banner, 34 above it.
            switch (type)
            {
                case NewItemTypes.Item:
                    icon = (UISprite)new UISprite(banner, "UI/Misc", "itemholder_newitem", new Point(0, -34)).Align(UIElementBase.Aligns.TopCenter);
                    break;
                case NewItemTypes.Tool:
                    icon = (UISprite)new UISprite(banner, "UI/Misc", "itemholder_newtool", new Point(0, -34)).Align(UIElementBase.Aligns.TopCenter);
                    break;
            }

            // The pickupable's sprite is centred inside whichever item holder was chosen.
            int sprite = pickupableObject.spriteIdx;
            UIElementBase sprite2 = new UISprite(icon, sprite, Point.Zero).Align(UIElementBase.Aligns.MiddleCenter);

            // The star arc is added only for objects that report a star rating, and is centred on
            // the same item holder.
            if (pickupableObject.HasStarRating())
            {
                UIElementBase arc = new StarArc(icon, pickupableObject.StarRating, Point.Zero, StarArc.Layout.Arc, 20f).Align(UIElementBase.Aligns.MiddleCenter);
            }

            // Height is the bottom of the description plus 20, but never under the starting 128; a
            // description at Y 28 that renders 96 high gives 144.
            holder.Offset.Height = Math.Max(128, description.Offset.Y + description.RenderedHeight + 20);
            // The paper was sized from the holder when it was created, so it has to be updated by
            // hand to follow the new height.
            paper.Offset.Height = holder.Offset.Height;

            // The paper sound plays when closing is requested and on the root's first update. The
            // optional sound is added after it, so both start on the same first update.
            root.OnCloseRequested += PlayPaperSound;
            // After closing, the item is added to the overlay's item collection with the given
            // count, unless the caller opted out.
            if (showAddedBlock)
            {
                root.AfterClose += () => { MainOverlay.ItemCollection.AddBlock(pickupableObject, false, count); };
            }
            root.OnFirstUpdate += PlayPaperSound;
            if (sound != null)
            {
                // The lambda captures sound, which has already been checked for null.
                root.OnFirstUpdate += () => { SoundManager.Play(sound, 1f, 0f, 0, SoundManager.Types.DoNotModulate); };
            }

            // For this one UniqueID, skills are unlocked after the popup closes, but only if the
            // player has not unlocked them yet.
            if (pickupableObject.UniqueID == 29)
            {
                if (!GameStatePlayGame.player.skillsUnlocked)
                {
                    root.AfterClose += GameStatePlayGame.player.UnlockSkillsDpad;
                }
            }

            // For any of these four UniqueIDs, the Obscura screen opens for the same object once
            // this popup has closed.
            if (pickupableObject.UniqueID == 440 || pickupableObject.UniqueID == 836 || pickupableObject.UniqueID == 835 || pickupableObject.UniqueID == 998)
            {
                root.AfterClose += () =>
                {
                    Obscura.Open(pickupableObject);
                };
            }

            return root;
        }

        //
        // Stat increase!!
        //
        public static void OpenStatIncrease(StatType stat, int newValue, int increasedBy)
        {
            // Uses the same 160x128 new-item layout, but has no icon and returns nothing.
            UIRoot root = PopupTextMessage.CreateRoot(true);

            UIElementBase holder = new UIEmpty(root, new Rectangle(0, 16, 160, 128)).Align(UIElementBase.Aligns.MiddleCenter);

            UINineSlice paper = new UINineSlice(holder, UINineSlice.Types.Paper_NewItem, new Rectangle(Point.Zero, holder.Offset.Size), UINineSlice.Modes.Grow, false, ScrollBar.Styles.Inventory);
            UILabel name = (UILabel)new UILabel(UIElementBase.NullParent, TextManager.Get("UI_StatIncrease_Title"), new Point(0, 10), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Notice, true, null, true).Align(UIElementBase.Aligns.TopCenter);

            // Always uses the tool banner art, sized by the same rule as new items: the larger of
            // the title width plus 90 and the holder width plus 12.
            UIElementBase banner = new ThreeSlice(holder, "UI/ThreeSlice", "banner_newtool", new Point(0, -8), Math.Max(name.RenderedWidth + 90, holder.Offset.Width + 12), null).Align(UIElementBase.Aligns.TopCenter);
            banner.AnimateIn(UIElementBase.AnimationTypes.PopOutUp, 0.75f, 1f, 0f, false);
            name.SetParent(banner);

            // The stat's label comes from the text key "UI_Stats_" plus the enum name, and sits 16
            // in from the left.
            UILabel description = (UILabel)new UILabel(paper, TextManager.Get("UI_Stats_" + stat.ToString()), new Rectangle(16, 28, paper.WidthSubPadding, 64), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Info, false, true) { LineHeight = 16 }.Align(UIElementBase.Aligns.TopCenter);
            // The right-aligned number is newValue minus increasedBy, which is the value before
            // the increase; for example, newValue 12 and increasedBy 2 show 10. It is inset 16
            // from the right, across from the stat name.
            UILabel value = (UILabel)new UILabel(paper, StringCache.Get(newValue - increasedBy), new Rectangle(-16, 28, paper.WidthSubPadding, 64), UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Info, false, true) { LineHeight = 16 }.Align(UIElementBase.Aligns.TopCenter);

            new ThreeSlice(holder, "UI/ThreeSlice", "paper_newtool", new Point(0, 31), banner.Offset.Width - 88, null).Align(UIElementBase.Aligns.TopCenter);

            // Height follows the description, with 128 as the minimum, and the paper is then
            // matched to the holder.
            holder.Offset.Height = Math.Max(128, description.Offset.Y + description.RenderedHeight + 20);
            paper.Offset.Height = holder.Offset.Height;

            // The paper sound plays on the first update and again when closing is requested.
            root.OnCloseRequested += PlayPaperSound;
            root.OnFirstUpdate += PlayPaperSound;
        }

        //
        // Gather levels
        //
        public static void OpenGatheringLevelUp(GatherLocation location, int stars)
        {
            // Closes on any input and returns nothing.
            UIRoot root = PopupTextMessage.CreateRoot(true);

            // The holder has zero size and only acts as a centred anchor. The paper is centred on
            // it and sizes itself.
            UIElementBase holder = new UIEmpty(root, new Rectangle(0, 16, 0, 0)).Align(UIElementBase.Aligns.MiddleCenter);

            UIElementBase paper = new UINineSlice(holder, UINineSlice.Types.Paper_Reward, new Rectangle(Point.Zero, new Point(160, 128)), UINineSlice.Modes.Grow, false, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.MiddleCenter);

            // The title is built from a text key with the location name substituted, and is
            // measured before the banner exists.
            UILabel name = (UILabel)new UILabel(UIElementBase.NullParent, TextManager.GetSub("UI_FamilyLedger_GatheringLevelUp", FamilyOrders_Gathering.LocationName(location)), new Point(0, 4), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Basic, false, null, true).Align(UIElementBase.Aligns.TopCenter);
            // The paper is widened to the title plus 32 when that is over 160; a 180-wide title
            // gives 212.
            paper.Offset.Width = Math.Max(160, name.RenderedWidth + 32);

            // The banner is 20 wider than the already widened paper.
            UIElementBase banner = new ThreeSlice(paper, "UI/ThreeSlice", "banner_toollevelup", new Point(0, 0), paper.Offset.Width + 20, null).Align(UIElementBase.Aligns.TopCenter);
            banner.AnimateIn(UIElementBase.AnimationTypes.PopOutUp, 0.75f, 1f, 0f, false);
            name.SetParent(banner);

            // The description wraps at a fixed 160, even if the paper was widened, and sits 32
            // down.
            UILabel description = (UILabel)new UILabel(paper, TextManager.Get("UI_FamilyLedger_GatheringLevelDesc"), new Rectangle(0, 32, 160, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Info, false, true) { LineHeight = 16 }.Align(UIElementBase.Aligns.TopCenter);

            // The star row goes 4 pixels below the description's rendered bottom.
            RatingStars starI1 = new RatingStars(paper, new Point(0, description.Offset.Y + description.RenderedHeight + 4), false, RatingStars.Layouts.Straight).Align(UIElementBase.Aligns.TopCenter) as RatingStars;
            starI1.SetStars(stars);
            // Paper height is the star row's Y plus 48; a 32-high description puts the stars at 68
            // and the paper at 116.
            paper.Offset.Height = starI1.Offset.Y + 48;
        }

        //
        // Bottled item!
        //
        public static void OpenBottle(PickupableObject pickupableObject, string bottledescription, string keepWord, Action keepAction, Action releaseAction)
        {
            // Passes false so input, cancel and clicks outside do not close the popup; only the
            // two control hints below close it.
            UIRoot root = PopupTextMessage.CreateRoot(false);

            UIElementBase holder = new UIEmpty(root, new Rectangle(0, 16, 160, 128)).Align(UIElementBase.Aligns.MiddleCenter);

            UINineSlice paper = new UINineSlice(holder, UINineSlice.Types.Paper_NewItem, new Rectangle(Point.Zero, holder.Offset.Size), UINineSlice.Modes.Grow, false, ScrollBar.Styles.Inventory);
            // Uses the pickupable's Name, not DisplayName as in OpenNewItem, and it has no
            // override.
            UILabel name = (UILabel)new UILabel(UIElementBase.NullParent, pickupableObject.Name, new Point(0, 10), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Notice, true, null, true).Align(UIElementBase.Aligns.TopCenter);

            UIElementBase banner = new ThreeSlice(holder, "UI/ThreeSlice", "banner_bottled", new Point(0, -8), Math.Max(name.RenderedWidth + 90, holder.Offset.Width + 12), null).Align(UIElementBase.Aligns.TopCenter);
            banner.AnimateIn(UIElementBase.AnimationTypes.PopOutUp, 0.75f, 1f, 0f, false);
            name.SetParent(banner);
            UILabel description = (UILabel)new UILabel(paper, bottledescription, new Rectangle(0, 28, paper.WidthSubPadding, 64), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Info, false, true) { LineHeight = 16 }.Align(UIElementBase.Aligns.TopCenter);

            UIElementBase underRibbon = new ThreeSlice(holder, "UI/ThreeSlice", "paper_newtool", new Point(0, 31), banner.Offset.Width - 88, null).Align(UIElementBase.Aligns.TopCenter);

            UIElementBase bottle = null;
            // The bottle back is parented to the banner and sits 52 above it, higher than the item
            // holders in the other popups.
            bottle = new UISprite(banner, "UI/Misc", "bottle_back", new Point(0, -52)).Align(UIElementBase.Aligns.TopCenter);

            int sprite = pickupableObject.spriteIdx;
            // The item sprite is centred in the bottle, then moved 6 pixels down.
            UIElementBase icon = new UISprite(bottle, sprite, Point.Zero).Align(UIElementBase.Aligns.MiddleCenter);
            // The bottle front is another child of the bottle at its origin, created after the
            // item sprite.
            UISprite bottleFront = new UISprite(bottle, "UI/Misc", "bottle_front", Point.Zero);

            // Both the current and the original location are set to the 6-pixel-down point before
            // the bob feature is attached, so the bob starts from that point.
            icon.SetLocationAndOriginalLocation(new Point(0, 6));
            icon.AddFeature(new UIFeature_Bob(icon, 2f, 0.1f), true);

            // The lid sits 8 above the bottle and blows in separately.
            UIElementBase lid = new UISprite(bottle, "UI/Misc", "bottle_lid", new Point(0, -8)).AnimateIn(UIElementBase.AnimationTypes.BlowIn);

            // The keep hint is bound to the Exit action. The caller's keepAction is subscribed
            // before RequestCloseRoot, so it runs first when the hint is activated.
            UI_ControlHint keep = new UI_ControlHint(root, UIRoot.Corners.CentralBottom, keepWord, UIManagerBase.Actions.Exit) { IgnoreParentPosition = false };
            keep.Activated += keepAction;
            keep.Activated += root.Manager.RequestCloseRoot;

            // Release uses the same pattern with the cancel action: the caller's releaseAction
            // runs, then the root is asked to close.
            UI_ControlHint release = new UI_ControlHint(root, UIRoot.Corners.CentralBottom, "UI_Release", UIManagerBase.Actions.CancelCommittedAction) { IgnoreParentPosition = false };
            release.Activated += releaseAction;
            release.Activated += root.Manager.RequestCloseRoot;

            // Moves the central-bottom control hints up from the root's default position.
            root.CentralBottomControlHintOffset = -112;

            // The height rule is the same as for new items: the description bottom plus 20, with
            // 128 as the minimum.
            holder.Offset.Height = Math.Max(128, description.Offset.Y + description.RenderedHeight + 20);
            paper.Offset.Height = holder.Offset.Height;

            root.OnCloseRequested += PlayPaperSound;
            root.OnFirstUpdate += PlayPaperSound;
        }

        //
        // Tool level up!
        //
        public static void OpenToolLevelUp(int level, string name, string description, int sprite)
        {
            // Closes on any input. The holder below is 160x112, smaller than the new-item holder.
            UIRoot root = PopupTextMessage.CreateRoot(true);

            UIElementBase holder = new UIEmpty(root, new Rectangle(0, 16, 160, 112)).Align(UIElementBase.Aligns.MiddleCenter);

            // Picks a different item holder for each level tier
            string starSprite;
            // Tiers are checked from the highest down, so the first match wins: 10 and above is
            // platinum, 8 to 9 gold, 6 to 7 silver, 4 to 5 bronze, and anything lower, zero or
            // negative included, grey. Level 7 gives silver.
            if (level >= 10)
            {
                starSprite = "itemholder_tool_platinum";
            }
            else if (level >= 8)
            {
                starSprite = "itemholder_tool_gold";
            }
            else if (level >= 6)
            {
                starSprite = "itemholder_tool_silver";
            }
            else if (level >= 4)
            {
                starSprite = "itemholder_tool_bronze";
            }
            else
            {
                starSprite = "itemholder_tool_grey";
            }

            // Levels 3 through 10 each have their own banner pieces. Every other level, including
            // 1, 2 and anything above 10, falls to the default "2_ts" banner. Multi-piece levels
            // give later pieces different AnimateIn timing values, so they do not all appear at
            // once.
            switch (level)
            {
                default:
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "2_ts", new Point(0, 34), 34, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 1f, 1f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    break;
                case 3:
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "3_ts", new Point(0, 34), 34, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 1f, 1f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    break;
                case 4:
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "4a_ts", new Point(0, 36), 36, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 1f, 1f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "4b_ts", new Point(0, 30), 30, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 0.75f, 1.5f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    break;
                case 5:
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "5a_ts", new Point(0, 36), 52, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 1f, 1f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "5b_ts", new Point(0, 30), 48, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 0.75f, 1.5f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);

                    break;
                case 6:
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "6_ts", new Point(0, 42), 48, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 1f, 1f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    break;
                case 7:
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "7a_ts", new Point(0, 48), 48, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 1f, 1f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "7b_ts", new Point(0, 37), 46, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 0.75f, 1.5f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);

                    break;
                case 8:
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "8a_ts", new Point(0, 36), 36, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 1f, 1f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "8b_ts", new Point(0, 50), 50, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 0.75f, 1.5f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);

                    break;
                case 9:
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "9a_ts", new Point(0, 41), 41, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 1f, 1f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "9b_ts", new Point(0, 52), 52, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 0.85f, 1.5f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "9c_ts", new Point(0, 43), 43, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 0.75f, 1.5f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);

                    break;
                case 10:
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "10c_ts", new Point(0, 64), 64, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 0.65f, 1.5f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "10a_ts", new Point(0, 45), 72, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 1f, 1f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    _ = (ThreeSlice)new ThreeSlice(holder, "UI/LevelUpBanners", "10b_ts", new Point(0, 53), 53, null, 0, true, false).AnimateIn(UIElementBase.AnimationTypes.PopOutDown, 0.85f, 1.5f, 0f, false).Align(UIElementBase.Aligns.BottomCenter);
                    break;
            }

            // The banners are created before the paper and are parented to the holder, aligned to
            // its bottom. The paper then fills the holder.
            UINineSlice paper = new UINineSlice(holder, UINineSlice.Types.Paper_ToolLevelUp, new Rectangle(Point.Zero, holder.Offset.Size), UINineSlice.Modes.Grow, false, ScrollBar.Styles.Inventory);
            // The name banner has a fixed width of 185 and does not depend on the name's rendered
            // width.
            UIElementBase name2 = new ThreeSlice(holder, "UI/ThreeSlice", "banner_toollevelup", new Point(1, 14), 185).Align(UIElementBase.Aligns.TopCenter);
            // The tool name is a child of the paper, 2 pixels from the top, centred over the area
            // the name banner covers.
            UILabel nameLabel = (UILabel)new UILabel(paper, name, new Point(0, 2), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Notice, false, null, true).Align(UIElementBase.Aligns.TopCenter);
            // The description wraps at 128 and is centred. The holder is never resized, so longer
            // text does not grow the paper.
            UILabel descriptionLabel = (UILabel)new UILabel(paper, description, new Rectangle(0, 32, 128, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteOut, TextStyleEnum.Info, false, true).Align(UIElementBase.Aligns.TopCenter);

            // The tier holder chosen above sits at the bottom centre of the holder and blows in.
            // The tool sprite is nested inside it without scaling.
            UIElementBase border = new UISprite(holder, "UI/Misc", starSprite, new Point(0, 11)).Align(UIElementBase.Aligns.BottomCenter).AnimateIn(UIElementBase.AnimationTypes.BlowIn);
            UIElementBase icon = new UISprite(border, sprite, Point.Zero, SpriteTypes.NoScale).Align(UIElementBase.Aligns.MiddleCenter);
        }

        // Plays a soft paper sound, used for opening and closing of paper messages
        public static void PlayPaperSound()
        {
            SoundManager.Play("RecipeCard-Activate", 1f, 0f, 0, SoundManager.Types.DoNotModulate);
        }

        /// <summary>
        /// Shared setup for every popup here: it adds a new root to the UI manager and, by default,
        /// makes it close easily.
        /// </summary>
        private static UIRoot CreateRoot(bool closeOnAnyInput = true)
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, false, UIRoot.SoundSets.None, null);

            // When enabled, cancel input closes the root, a click outside it closes it, and
            // CloseOnAnyInput makes any input close it. When disabled, the caller has to provide
            // its own way to close.
            if (closeOnAnyInput)
            {
                root.CloseOnCancel = UIRoot.CloseStyles.OnInputCancel;
                root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
                root.CloseOnAnyInput();
            }

            return root;
        }
    }
}
