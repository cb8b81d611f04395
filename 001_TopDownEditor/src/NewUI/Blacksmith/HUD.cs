/*
 * Shows the blacksmith minigame's status: a durability bar, a sharpness bar, three hit icons that
 * colour in as misses are counted, and the ore being worked. The constructor builds these elements
 * once. Begin binds the current ore and resets the shown values to zero. Update then moves the
 * shown values toward the Blacksmith object's Durability, Sharpness and Misses on every frame.
 * Call Begin before each session, so the bars fill up from empty and the miss count starts from
 * zero.
 */
using System.Collections.Generic;
using MonoProtoFramework.NewUI;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Input;
using ww = Microsoft.Xna.Framework;

namespace TopDownEditor.NewUI.Blacksmith
{
    class HUD : UIElementBase
    {
        TopDownEditor.NewUI.Screens.Ledger.Bar durabilityBar;
        TopDownEditor.NewUI.Screens.Ledger.Bar sharpnessBar;

        List<UISprite> hits;
        /// <summary>
        /// Number of misses already shown on the icons; a rise in blacksmith.Misses above this
        /// starts a colour change.
        /// </summary>
        int lastKnownMisses = 0;

        Blacksmith blacksmith;
        UIPickupableObject ore;
 
        /// <summary>
        /// Shown values, which trail the blacksmith's real values so the bars animate instead of
        /// jumping.
        /// </summary>
        float durability;
        float sharpness;
       

        public HUD(UIElementBase parent, Blacksmith blacksmith) : base(parent, new ww.Rectangle(24, 24, 1, 1), false)
        {
            this.blacksmith = blacksmith;

            hits = new List<UISprite>();
            for (int i = 0; i < 3; i++)
                this.hits.Add( new UISprite(this, "UI_Blacksmith", "hit_black", new ww.Point(34 + i * 22, 0)));

            ore = new UIPickupableObject(this, LootManager.FullItemLookup[1]);
            ore.MaximiseStars();
            ore.DrawQuantity = UIPickupableObject.NumberModes.None;
            ore.Offset.Location = new ww.Point(-8, -14);

            this.durabilityBar = new TopDownEditor.NewUI.Screens.Ledger.Bar(this, new ww.Point(0, 24), TopDownEditor.NewUI.Screens.Ledger.Bar.Color.Purple,  100, 100, TopDownEditor.NewUI.Screens.Ledger.Bar.Background.Standard);
            this.sharpnessBar = new TopDownEditor.NewUI.Screens.Ledger.Bar(this, new ww.Point(0, 40), TopDownEditor.NewUI.Screens.Ledger.Bar.Color.Blue, 100, 100, TopDownEditor.NewUI.Screens.Ledger.Bar.Background.Standard);
        }

        public void Begin()
        {
            // The sharpness bar is hidden when this blacksmith cannot sharpen.
            this.sharpnessBar.Visible = blacksmith.CanSharpen;
            this.ore.PickupableObject = blacksmith.Ore;            

            // Starting from zero makes both bars animate up to the real values over the next
            // frames.
            this.durability = 0;
            this.sharpness = 0;

            this.lastKnownMisses = 0;
        }

        protected override void Update()
        {
            // Durability moves by one per frame, so going from 0 to 100 takes 100 updates.
            if (durability < blacksmith.Durability)
                durability += 1;
            if (durability > blacksmith.Durability)
                durability -= 1;
            if (sharpness < blacksmith.Sharpness)
                sharpness += 1;
            if (sharpness > blacksmith.Sharpness)
                sharpness -= 1;
            this.durabilityBar.Set(durability);
            // Sharpness first steps by one and then eases 20% of the remaining gap. For example,
            // with a target of 50 and a shown value of 0, it goes to 1 and then 1 + 49 × 0.2 =
            // 10.8 in one frame.
            this.sharpness += (blacksmith.Sharpness - sharpness) * 0.2f;
            this.sharpnessBar.Set(sharpness);

            // Colours and shakes the icon at the old miss count, then catches up to the new count.
            if (lastKnownMisses < blacksmith.Misses)
            {
                hits[lastKnownMisses].SetAnimation("UI_Blacksmith", "hit_colour", false, 4);
                hits[lastKnownMisses].Shake(1.0f);
                lastKnownMisses = blacksmith.Misses;
            }

            // Once the miss count is back at zero, every icon returns to the black sprite.
            if (blacksmith.Misses == 0)
            {
                for (int i = 0; i < hits.Count; i++)
                    hits[i].SetSprite("UI_Blacksmith", "hit_black");
            }
        }


    }
}
