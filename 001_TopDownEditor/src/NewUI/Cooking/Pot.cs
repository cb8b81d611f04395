/*
 * A pan or pot whose temperature the player steers through a fire control. Each frame, Update
 * eases the fire-driven heat toward the fire's setting, lets the cooling from added ingredients
 * wear off, spawns bubbles and, once anything is inside, counts frames too cold or too hot for
 * callers to turn into penalties. AddIngredient records the item, cools the pot in Jam and Stew
 * modes and raises IngredientAdded. The two looping sounds are stopped when the element closes.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Apothecary;

namespace TopDownEditor.NewUI.Cooking
{
    class Pot : UIElementBase
    {
        const string SpriteGroup = "UI_Cooking/Pot";
        Modes mode;
        public int IngredientCount { get { return ingredients.Count; } }
        List<PickupableObject> ingredients;
        UIElementBase contents;
        PotionBoiler.Fire fire;
        PotionThermometer thermometer;
        UIElementBase spriteFront, spriteBack;

        Microsoft.Xna.Framework.Audio.SoundEffectInstance loop1, loop2;

        /// <summary>
        /// AddIngredient pushes this down, and Update returns it toward zero by 0.001 per frame, so
        /// a -0.5 drop fades over 500 frames.
        /// </summary>
        float temporaryTemperatureOffset;
        float temperatureFromFire;
        public event Action<PickupableObject> IngredientAdded;

        /// <summary>
        /// These inclusive bounds match the too-cold (&lt; 0.33) and too-hot (&gt; 0.66) checks in
        /// Update, so each counted frame lands in exactly one band.
        /// </summary>
        public bool TemperatureMiddleThird { get { return Temperature >= 0.33f && Temperature <= 0.66f; } }
        public bool HasTemperatureOffset { get { return temporaryTemperatureOffset != 0f; } }
        

        public int TotalFrames { get; private set; }
        public int FramesTooHot { get; private set; }
        public int FramesTooCold { get; private set; }
        public float Temperature { get { return MathHelper.Clamp(temperatureFromFire + temporaryTemperatureOffset, 0f, 1f); } }

        public Pot(UIElementBase parent, Point offset, Modes mode, bool controlHandle = true) : base(parent, new Microsoft.Xna.Framework.Rectangle(offset, Point.Zero))
        {
            new UISprite(this, SpriteGroup, "base", new Point(0, 28)).Align(Aligns.center_bottom);

            this.mode = mode;
            spriteBack = new UISprite(this, SpriteGroup, mode == Modes.Jam ? "pan_back" : "back").Align(Aligns.center_bottom);
            contents = new UIEmpty(this, new Point(0, -48)).Align(Aligns.center_top);
            
            spriteFront = new UISprite(this, SpriteGroup, mode == Modes.Jam ? "pan_front" : "front") { DrawLate = true }.Align(Aligns.center_bottom);

            fire = new PotionBoiler.Fire(this, new Point(0, -52), false, controlHandle).Align(Aligns.center_top) as PotionBoiler.Fire;

            ingredients = new List<PickupableObject>();
            
            temperatureFromFire = 0.5f;
            
            if (mode == Modes.Jam) AddThermometer();
            loop1 = SoundManager.PlayLoopingSound("ApothecaryPotionLoop1", 0);
            loop2 = SoundManager.PlayLoopingSound("ApothecaryPotionLoop2", 0);
            OnClose += StopSounds;

            Offset.Width = 88;
        }
        
        void StopSounds()
        {
            loop1.Stop();
            loop2.Stop();
        }
        
        public void AddThermometer()
        {
            thermometer = new PotionThermometer(contents, new Point(-16, -14), null, this, 2f).Align(Aligns.center_bottom) as PotionThermometer;
        }

        protected override void Update()
        {
            if (temporaryTemperatureOffset > 0) temporaryTemperatureOffset = Math.Max(0f, temporaryTemperatureOffset - 1f / 1000f);
            if (temporaryTemperatureOffset < 0) temporaryTemperatureOffset = Math.Min(0f, temporaryTemperatureOffset + 1f / 1000f);
            // The fire-driven heat moves 0.01 per frame toward the fire value plus 0.5. For
            // example, a fire value of 0.2 sets a target of 0.7, reached from the starting 0.5 in
            // 20 frames.
            var fireTarget = fire.Value + 0.5f;
            if (temperatureFromFire > fireTarget) temperatureFromFire = Math.Max(fireTarget, temperatureFromFire - 1f / 100f);
            if (temperatureFromFire < fireTarget) temperatureFromFire = Math.Min(fireTarget, temperatureFromFire + 1f / 100f);
            if (Temperature >= 0.33f)
            {
                // Bubble tries grow with heat, and each has a 1 in 5 chance. At 0.33 the bound is
                // 3.3, giving 4 tries; at 1.0 it is 10.
                for (int i = 0; i < 1 + (Temperature - 0.1f) * 10; i++)
                {
                    if (BaseGame.randgenerator.Next(5) == 0) AddBubble();
                }
            }
            // Heat statistics start only once something is in the pot, so time before the first
            // ingredient carries no penalty.
            if (ingredients.Count > 0)
            {
                TotalFrames++;
                if (Temperature < 0.33f)
                {
                    FramesTooCold++;
                }
                if (Temperature > 0.66f)
                {
                    FramesTooHot++;
                    // Shaking is limited to every tenth root frame, with a strength of half the
                    // temperature.
                    if (Root.Frames % 10 == 0)
                    {
                        spriteFront.Shake(Temperature / 2f);
                        spriteBack.Shake(Temperature / 2f);
                        thermometer?.Shake(Temperature / 2f);
                    }
                }
            }
            // The first loop keeps a 0.1 volume floor. The second is silent up to 0.5 and reaches
            // full volume at 1.0; for example, 0.75 gives 0.5.
            loop1.Volume = MathHelper.Clamp(Temperature, 1f / 10f, 1);
            loop2.Volume = MathHelper.Clamp(Temperature * 2f - 1, 0, 1);


            MonoProtoFramework.Sort.MergeSort(children);
        }

        private void AddBubble()
        {
            // The radius runs from 8 to just under 32, pushed outward by the sine curve. It is
            // halved vertically into an ellipse, then moved to the contents anchor's height
            // relative to the pot.
            var angle = BaseGame.randgenerator.Next(360);
            var m = (float)Math.Sin((float)BaseGame.randgenerator.Next(0, 1000) / 1000f * Math.PI / 2f);
            var offset = VectorMath.Move(angle, 8 + 24 * m) * new Vector2(1, 0.5f);
            offset.Y += contents.Position.Y - Position.Y;
            var color = PotionIngredient.PotionColors.White;
            Bubble.GetFromPool(this, offset.ToPoint(), color);
        }

        public void AddIngredient(PickupableObject ingredient)
        {
            ingredients.Add(ingredient);
            if (mode == Modes.Jam || mode == Modes.Stew)
            {
                // Jam and Stew drop the temperature by 0.5. The clamp stops quick additions, such
                // as two giving -1.0, from going past -0.75.
                temporaryTemperatureOffset -= 0.5f;
            }
            temporaryTemperatureOffset = MathHelper.Clamp(temporaryTemperatureOffset, -0.75f, 0.75f);
            if (IngredientAdded != null) IngredientAdded(ingredient);
        }

        public enum Modes
        {
            Jam,
            Stew,
            Soup
        }
    }
}
