/*
 * Displays a thermometer whose bar follows the temperature of either a PotionBoiler or a cooking
 * Pot. The constructor stacks the frame and three bar pieces. Each Update eases a displayed value
 * toward the source temperature, resizes the middle bar to match and moves the top cap onto it.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.NewUI.Apothecary
{
    class PotionThermometer : UIElementBase
    {
        PotionBoiler potionBoiler;
        TopDownEditor.NewUI.Cooking.Pot pot;

        UISprite spriteBarTop;
        UISprite spriteBarMid;

        float value;
        float velocity;

        float speedChangeMultiplier;
        
        public PotionThermometer(UIElementBase parent, Point offset, PotionBoiler potionBoiler = null, TopDownEditor.NewUI.Cooking.Pot pot = null, float speedChangeMultiplier = 1)
            : base(parent, new Rectangle(offset, Point.Zero), false)
        {
            // A boiler takes precedence when given, and the pot is kept only otherwise. Update
            // reads whichever field is set.
            if (potionBoiler != null)
            {
                this.potionBoiler = potionBoiler;
            }
            else
            {
                this.pot = pot;
            }

            this.speedChangeMultiplier = speedChangeMultiplier;

            // The frame's sheet depends on the pot argument alone.
            var sprite = new UISprite(this, pot == null ? "UI_Apothecary" : "UI_Cooking/Thermometer", "thermometer");
            sprite.VAlign = VAligns.Center;
            sprite.HAlign = HAligns.Center;

            spriteBarTop = new UISprite(this, "UI_Apothecary", "thermometer_bars_top");
            spriteBarTop.VAlign = VAligns.Center;
            spriteBarTop.HAlign = HAligns.Center;

            spriteBarMid = new UISprite(this, "UI_Apothecary", "thermometer_bars_middle", new Point(0, -10));
            spriteBarMid.VAlign = VAligns.Center;
            spriteBarMid.HAlign = HAligns.Center;

            var spriteBarBottom = new UISprite(this, "UI_Apothecary", "thermometer_bars_bottom");
            spriteBarBottom.VAlign = VAligns.Center;
            spriteBarBottom.HAlign = HAligns.Center;
            spriteBarBottom.SetHeight(10);

            // Starts half full and eases from there.
            value = 0.5f;
        }

        protected override void Update()
		{
			float target = potionBoiler != null ? potionBoiler.Temperature : pot.Temperature;

			// Boiler temperatures under 0.4 are halved, so 0.3 shows as 0.15.
			if (potionBoiler != null && target < 0.4f)
			{
				target *= 0.5f;
			}

            // speedChangeMultiplier scales both step values passed to VelocityMove, and velocity
            // carries over between updates.
            value = VectorMath.VelocityMove(value, target, ref velocity, 0.2f * speedChangeMultiplier, 0.005f * speedChangeMultiplier);

            int whiteSegmentNum = (int)(value * 5);
            
            // A value of 1 gives a 50-pixel bar. A value of 0.5 gives 25 pixels, which puts the
            // top cap at Y -34 (-10 - 25 + 1), just over the middle bar.
            spriteBarMid.SetHeight((int)(value * 50));
            spriteBarTop.Offset.Y = -10 - spriteBarMid.Offset.Height + 1;
        }
    }
}
