/*
 * Shows a floating price tag above a shop stall or plinth: a holder sprite, the item's icon, an
 * arc of quality stars, and right-aligned cost and name labels drawn at world positions. SetItem
 * stores the interactable, sets both label texts and stamps the current frame. Update keeps the
 * tag visible only while that stamp is at most 4 frames old, so the caller has to keep calling
 * SetItem each frame the tag should show. All positions are recomputed on every update from the
 * interactable's location, with shifts that depend on its type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Overlays
{
    internal class ItemToBuy : UIElementBase
    {
        private UISprite holder;

        private UISprite item;

        private List<UISprite> stars;

        private UILabel cost;

        private UILabel name;

        private InteractableObject interactable;

        /// <summary>
        /// Root.Frames at the last SetItem call; Update compares the current frame against it to
        /// expire the tag.
        /// </summary>
        private int frameSet;

        public ItemToBuy(UIElementBase parent) : base(parent, new Rectangle(0, 0, 0, 0), false)
        {
            holder = ((UIElementBase)new UISprite(this, "UI/Misc", "itemholder_shop")).Align((Aligns)0) as UISprite;
            holder.OverrideDrawPosition = true;
            item = new UISprite(this, 0, Point.Zero, SpriteTypes.Expanded)
            {
                OverrideDrawPosition = true
            };
            // Stars are created only as higher qualities need them and are then kept for reuse.
            stars = new List<UISprite>(5);
            cost = new UILabel(this, "", Point.Zero, (UILabel.TextHAlignments)0, (UILabel.TextVAlignments)0, int.MaxValue, (UILabel.WriteStyles)0, TextStyleEnum.NORMAL, false, null, true)
            {
                DrawAtWorldPosition = true,
                DoNotQueue = true
            };
            name = new UILabel(this, "", Point.Zero, (UILabel.TextHAlignments)0, (UILabel.TextVAlignments)0, int.MaxValue, (UILabel.WriteStyles)0, TextStyleEnum.NORMAL, false, null, true)
            {
                DrawAtWorldPosition = true,
                DoNotQueue = true
            };
        }

        public void SetItem(InteractableObject interactable)
        {
            this.interactable = interactable;
            frameSet = Root.Frames;
            cost.SetText(StringCache.GetCost(interactable.stall.GetItemCost()), false);
            name.SetText(interactable.stall.GetItemDisplayName(), false);
        }

        protected override void Update()
        {
            // Example: a tag set at frame 100 stays visible through frame 104 and is hidden and
            // cleared at frame 105.
            if (frameSet < Root.Frames - 4)
            {
                base.Visible = false;
                interactable = null;
                return;
            }
            base.Visible = true;
            if (interactable != null)
            {
                // The anchor starts at the interactable's top centre and moves up and left by the
                // holder's size, plus another 56 pixels up, giving the holder's top-left corner.
                Vector2 anchor = new Vector2(interactable.Location.Center.X, interactable.Location.Top);
                anchor -= holder.Sprite.SpriteFrame.SourceSize.ToVector2() + new Vector2(0f, 56f);
                // Subtracting RenderedWidth from 45 right-aligns both labels at anchor X + 45; the
                // cost sits 46 pixels and the name 72 pixels below the anchor.
                cost.WorldPosition = anchor + new Vector2(45 - cost.RenderedWidth, 46f);
                name.WorldPosition = anchor + new Vector2(45 - name.RenderedWidth, 72f);
                // Plinths raise the holder by 14 pixels and other stalls lower it by 28, while the
                // labels keep the positions set above. Only the E_ergreen stall branch places the
                // labels again, after its shift of 100 right and 290 down.
                switch (interactable.type)
                {
                    case InteractType.ShopPlinth:
                        anchor.Y -= 14f;
                        break;
                    case InteractType.Stall:
                        if (GameStatePlayGame.IsCurrentMap(LevelLookup.E_ergreen))
                        {
                            anchor.X += 100f;
                            anchor.Y += 290f;
                            cost.WorldPosition = anchor + new Vector2(45 - cost.RenderedWidth, 46f);
                            name.WorldPosition = anchor + new Vector2(45 - name.RenderedWidth, 72f);
                        }
                        else
                        {
                            anchor.Y += 28f;
                        }
                        break;
                }
                holder.OverridenPosition = anchor;
                // The holder is positioned before this check, but the whole tag is hidden when the
                // stall has nothing to sell.
                if (!interactable.stall.HasItemToSell)
                {
                    base.Visible = false;
                    return;
                }
                SpriteFrame spriteFrame = SpriteSheets.GetSpriteFrame(interactable.stall.GetItemIcon(), SpriteTypes.Expanded);
                item.SetSprite(spriteFrame);
                item.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                // Because the icon's origin is its middle centre, this centres it 46 pixels right
                // and 38 pixels down from the holder's corner.
                item.OverridenPosition = holder.OverridenPosition + new Vector2(46f, 38f);
                int quality = interactable.stall.quality;
                // Centres the stars on the arc. Quality 3 gives -1, so j plus the offset runs -1,
                // 0, 1 and the stars sit at -π/2 and 0.52 rad either side of it, 38 pixels from
                // the icon.
                float centringOffset = (quality - 1) / -2f;
                // All existing stars are hidden first, so a lower quality than last time leaves no
                // extra stars showing.
                foreach (UISprite star in stars)
                {
                    ((UIElementBase)star).Visible = false;
                }
                for (int j = 0; j < quality; j++)
                {
                    if (stars.Count <= j)
                    {
                        stars.Add(new UISprite(this, "UI/Inventory/StarBar", "star_icon", Point.Zero));
                    }
                    Vector2 starOffset = VectorMath.Move((j + centringOffset) * 0.52f - (float)Math.PI / 2f, 38f);
                    starOffset.Y += MathHelper.Lerp(7f, 0f, 1f);
                    // Each star is drawn 8 pixels up and left of its arc point.
                    stars[j].OverridenPosition = item.OverridenPosition + starOffset + new Vector2(-8f, -8f);
                    stars[j].OverrideDrawPosition = true;
                    ((UIElementBase)stars[j]).Visible = true;
                }
                int renderedWidth = cost.RenderedWidth;
                renderedWidth = name.RenderedWidth;
                base.Visible = true;
            }
        }
    }
}
