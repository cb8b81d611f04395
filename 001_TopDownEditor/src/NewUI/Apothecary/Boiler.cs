/*
 * Builds a stacked apparatus display anchored at bottom-centre: a tripod, a burner, extractor
 * sprites and up to three ingredient icons. The constructor averages the ingredients' icon colours
 * into one drip colour and tints the bowl's liquid with it. On each update, UpdateHeat runs before
 * UpdateDrops. UpdateHeat eases the temperature toward the burner's flame size and fades the steam
 * in or out with it. UpdateDrops builds up a counter from that temperature and spawns a Drip into
 * the bowl each time the counter passes 1.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Apothecary
{
    class Boiler : UIElementBase
    {
        /// <summary>
        /// Read on every update through FlameSize, which is the target temperature.
        /// </summary>
        Bunsen bunsen;
        Bowl bowl;

        UISprite steam;

        /// <summary>
        /// Kept within 0 to 1 by UpdateHeat, so it can serve directly as the drip rate and the
        /// steam opacity.
        /// </summary>
        float temperature;
        /// <summary>
        /// Holds the fractional progress toward the next drip.
        /// </summary>
        float dropCounter;
        Color dropColor;

        public Boiler(UIElementBase parent, Point location, Bowl bowl, Apothecary apothecary)
            : base(parent, new Rectangle(location, Point.Zero))
        {
            this.bowl = bowl;

            UIElementBase tripod = new UISprite(this, "UI_Apothecary", "tripod") { HAlign = HAligns.Center, VAlign = VAligns.Bottom };
            bunsen = new Bunsen(this, new Point(0, -16), false, bowl, MappingLookup.UI_TAB_PREV, MappingLookup.UI_SECONDARYTAB_PREV) { HAlign = HAligns.Center, VAlign = VAligns.Bottom };

            new UISprite(this, "UI_Apothecary", "extractor_back", new Point(0, -120))
            { HAlign = HAligns.Center, VAlign = VAligns.Bottom }.SetWidth(64).SetHeight(64);

            dropColor = Color.White;

            List<Stock> stock = apothecary.GetLinkedShop().ShopData.CraftingMaterials;

            List<Vector3> colors = new List<Vector3>(3);

            // The first three stock entries get fixed pixel offsets; any entry past index 2 keeps
            // Point.Zero.
            for (int i = 0; i < stock.Count; i++)
            {
                Point offset = Point.Zero;

                switch (i)
                {
                    case 0: offset = new Point(-8, -145); break;
                    case 1: offset = new Point(4, -145); break;
                    case 2: offset = new Point(-8, -135); break;
                }

                Ingredient ingredient = new Ingredient(this, stock[i], offset, null, false);
                colors.Add(ingredient.GetItemIconColor().ToVector3());
            }

            UIElementBase extractorA = new UISprite(this, "UI_Apothecary", "extractor_a", new Point(0, -101)) { HAlign = HAligns.Center, VAlign = VAligns.Bottom };
            UIElementBase extractorB = new UISprite(this, "UI_Apothecary", "extractor_b", new Point(0, -101)) { HAlign = HAligns.Center, VAlign = VAligns.Bottom };
            UIElementBase extractorWindow = new UISprite(this, "UI_Apothecary", "extractor_window", new Point(0, -114)) { HAlign = HAligns.Center, VAlign = VAligns.Bottom };

            steam = new UISprite(this, "UI_Apothecary", "extractor_window_steam", new Point(0, -114))
            { HAlign = HAligns.Center, VAlign = VAligns.Bottom }.SetColor(Color.Transparent);

            UIElementBase tripodFront = new UISprite(this, "UI_Apothecary", "tripod_front") { HAlign = HAligns.Center, VAlign = VAligns.Bottom };
            
            // For example, red (1,0,0) and blue (0,0,1) sum to (1,0,1) and average to (0.5,0,0.5);
            // with no stock the sum stays white and the divisor is 1.
            Vector3 sum = colors.Count > 0 ? colors[0] : dropColor.ToVector3();

            for (int i = 1; i < colors.Count; i++)
                sum += colors[i];

            sum /= Math.Max(colors.Count, 1);

            this.dropColor = new Color(sum);
            // The bowl starts in the same colour that later drips carry into it.
            bowl.SetLiquidColor(dropColor);
        }

        /// <summary>
        /// Pads the list to three entries. Next(3) yields 0, 1 or 2, and 0 falls through to
        /// default, so each added item is a herb, a monster drop or a material with equal odds.
        /// </summary>
        void AddTestStock(List<Stock> stock)
        {
            while (stock.Count < 3)
            {
                PickupableObject item;

                switch(BaseGame.randgenerator.Next(3))
                {
                    default: item=LootManager.FullItemLookup[LootManager.GetRandomPickupBasedOnType(PickupType.HERB)]; break;
                    case 1: item = LootManager.FullItemLookup[LootManager.GetRandomPickupBasedOnType(PickupType.MONSTER_DROP)]; break;
                    case 2:item=LootManager.FullItemLookup[LootManager.GetRandomPickupBasedOnType(PickupType.MATERIALS)]; break;
                }

                stock.Add(new Stock(item));

            }
        }

        /// <summary>
        /// Heat is updated first so that this frame's drip rate uses the new temperature.
        /// </summary>
        protected override void Update()
        {
            UpdateHeat();
            UpdateDrops();
        }

        void UpdateDrops()
        {
            // At temperature 1 the counter gains 0.02 per update, giving one drip every 50
            // updates; at 0.5 it is one every 100. Since the temperature never exceeds 1, at most
            // one drip fires per update.
            dropCounter += temperature * 0.02f;

            if (dropCounter >= 1)
            {
                Drip();
                // Subtracting rather than zeroing keeps the leftover fraction, so the drip rate
                // stays exact over time.
                dropCounter -= 1;
            }
        }

        void Drip()
        {
            new Drip(this, new Point(134, -122), bowl, dropColor);
        }

        void UpdateHeat()
        {
            // Closes 1% of the gap on each update: from 0 toward a flame of 1 it reads 0.01 and
            // then 0.0199. The clamp holds the range even if FlameSize falls outside 0 to 1.
            temperature += (bunsen.FlameSize - temperature) * 0.01f;
            temperature = MathHelper.Clamp(temperature, 0, 1);

            // Scaling white by the temperature makes the steam fully transparent at 0 and opaque
            // at 1.
            steam.SetColor(Color.White * temperature);
        }
    }
}
