/*
 * Defines a record for a Fairweather item, a placeable object that draws one sprite and never
 * updates, and a petal-gust effect that removes itself. SummertideBlow plays a sound when created.
 * On each update it spawns petals for its first 180 frames, advances and culls them, and hands the
 * live list to GameStatePlayGame for drawing. After 1000 frames it removes itself from the current
 * map. Each Leaf steers toward a moving target that drifts away from its spawn point, and takes
 * its tint from a palette row chosen by its spawn time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class FairweatherItem
    {
        public int sprite;
        public FairweatherItemID itemID;
        public int yearCost;
        public int RequiresItemID = -1;

        /// <summary>
        /// The key is "Pickup_FW_" followed by the enum's integer value, so item ID 7 gives
        /// Pickup_FW_7. Description adds "_Description" to the same pattern.
        /// </summary>
        public string TextKey { get { return string.Format("Pickup_FW_{0}", (int)itemID); } }
        public string Name { get { return TextManager.Get(TextKey); } }
        public string Description { get { return TextManager.Get(string.Format("Pickup_FW_{0}_Description", (int)itemID)); } }
    }

    public class NewPlaceableObject : ScriptableGameObject
    {
        SpriteIDraw sprite;

        public NewPlaceableObject()
        {
            base.Updateable = false;
            this.sprite = new SpriteIDraw("Combat/Characters/Jabberwock", "head_dead_0", 2f);
            this.sprite.sprite.SetPosition(new Vector2(1844f, 4830f));
        }

        /// <summary>
        /// Returns false for every argument, so no instance counts as equivalent to anything,
        /// itself included.
        /// </summary>
        public override bool EquivalentTo(object obj)
        {
            return false;
        }

        internal override bool IsInstanceResizable()
        {
            return true;
        }

        public override void Draw(BaseGame game)
        {
            // Moves the sprite to the object's location on every draw, so the position set in the
            // constructor only lasts until the first draw.
            this.sprite.sprite.SetPosition(this.Location.Location.ToVector2());
            this.sprite.Draw(game);
        }

        public override void DrawPartial(BaseGame game, int MistHeight)
        {
        }

        public override void Update()
        {
        }

        internal override string GetObjectInfo()
        {
            return "NewPlaceable-";
        }

        internal override bool HasSecondThing()
        {
            return false;
        }
    }

    class SummertideBlow : ScriptableGameObject
    {
        /// <summary>
        /// Typed as IDraw so the list can go straight to AddExtraDrawObject, but Update casts each
        /// entry back to Leaf, so only Leaf instances may be added.
        /// </summary>
        List<IDraw> leafs;
        /// <summary>
        /// Counts this object's own updates and controls both the spawning window and self-removal.
        /// </summary>
        int frames;

        public SummertideBlow()
        {
            base.Updateable = true;
            // Petals spawn on two of every three frames for 180 frames, and each outlives that
            // window, so about 120 petals exist at once at most.
            leafs = new List<IDraw>(256);
            SoundManager.Play("SummertideBlow", 1f, 0, 0, SoundManager.Types.SFX);
        }

        public override void Update()
        {
            int breakOff = 180;
            // Each petal gets time = frames/180: 0 for the first and just under 1 for the last.
            // That value picks its palette row.
            if (frames < breakOff)
            {
                // Uses the global BaseGame.UpdateFrames for the two-in-three pattern, not this
                // object's own counter.
                if (BaseGame.UpdateFrames % 3 != 0)
                {
                    leafs.Add(new Leaf(new Vector2(4032, 2220), (float)frames / breakOff));
                }

            }
            // Walks the list backwards so RemoveAt does not skip the element that shifts into the
            // removed slot.
            for (int i = leafs.Count - 1; i >= 0; i--)
            {
                Leaf leafie = (Leaf)leafs[i];
                leafie.Update();
                if (leafie.Finished)
                {
                    leafs.RemoveAt(i);
                }
            }
            // Passes the list after culling, so finished petals are not handed on.
            GameStatePlayGame.AddExtraDrawObject(leafs);

            frames++;
            // The last petal spawns near frame 179 and finishes after about 500 more updates, so
            // by frame 1000 every petal has gone.
            if (frames > 1000)
            {
                GameStatePlayGame.currentMap.RemoveDynamicGameObject(this);
            }
        }

        public override void Draw(BaseGame game)
        {
        }

        internal override string GetObjectInfo()
        {
            return "Summertide Blow";
        }

        internal override bool HasSecondThing()
        {
            return false;
        }

        private static readonly string[] PETALS = new string[] { "petals_a", "petals_b", "petals_c" };

        /// <summary>
        /// One petal. It eases toward a moving target and reports its own draw layer and on-screen
        /// state.
        /// </summary>
        private class Leaf : IDraw
        {
            Vector2 spawnPos;
            Vector2 position;
            Vector2 target;
            Vector2 velocity;
            MonoProtoFramework.NewSprites.NewSprite sprite;
            int frames;
            float animationOffset;
            int offset;

            /// <summary>
            /// Counted in this petal's own updates; true after its 501st update.
            /// </summary>
            public bool Finished { get { return frames > 500; } }

            public Leaf(Vector2 spawnPos, float time)
            {
                // A random phase from 0 to 999 that offsets each petal's wobble term in Update.
                offset = BaseGame.randgenerator.Next(1000);
                this.spawnPos = spawnPos;
                position = spawnPos;

                // Starting velocity has X from -2 to 1.99 and Y from 12 to 15.99, in steps of
                // 0.01.
                velocity = new Vector2(-2f + BaseGame.randgenerator.Next(400) / 100f, 12f + BaseGame.randgenerator.Next(400) / 100f);

                sprite = new MonoProtoFramework.NewSprites.NewSprite(2f);
                sprite.SetAnimation("WickermanPetals", PETALS[BaseGame.randgenerator.Next(PETALS.Length)], true, false, 4 + BaseGame.randgenerator.Next(4));

                // Starts the animation at a random point between 0 and 0.999 so the petals do not
                // animate in step.
                sprite.Animation.SetFrameLerp((float)BaseGame.randgenerator.Next(1000) / 1000, sprite);

                sprite.PaletteSwap = new MonoProtoFramework.NewSprites.PaletteSwapInstance("SummertidePetals");

                // Maps time in [0,1) to a row of palette collection 0, with a minimum of 1 so row
                // 0 is not used. With 5 rows, time 0.5 gives round(0.5*4) = 2, and time 0 gives 1.
                sprite.PaletteSwap.Set(0, (int)Math.Max(1, Math.Round(time * (sprite.PaletteSwap.GetCollectionRowsLength(0) - 1))));
            }

            public void Update()
            {
                // The base target sits 80 below the spawn point, offset by VectorMath.Move. Its
                // first argument falls by 1/50 per frame from 2 and its second grows by 1.25 per
                // frame from 64, and the result is scaled to 80% vertically.
                target = spawnPos + new Vector2(0, 80) + VectorMath.Move(frames / (float)-50 + 2, 64 + frames * 1.25f) * new Vector2(1, 0.8f);

                // Adds a second offset of fixed size 40 whose first argument advances with frames
                // plus the random offset, so each petal moves in its own phase.
                target += VectorMath.Move((frames + offset) / 20f, 40);

                // Eases toward the target; velocity is passed by reference so it carries over
                // between updates.
                position = VectorMath.VelocityMove(position, target, ref velocity, 0.05f, 1, float.MaxValue, 0);

                sprite.Update(position);

                frames++;
            }

            public void Draw(BaseGame game)
            {
                sprite.Draw();
            }

            public void DrawPartial(BaseGame game, int mistHeight)
            {
            }

            public int GetAddress()
            {
                return 0;
            }

            public int GetLayer()
            {
                // Layer 1 while the petal is above the spawn point and between 90 left and 100
                // right of it; layer 4 otherwise.
                if (position.Y < spawnPos.Y && position.X > spawnPos.X - 90f && position.X < spawnPos.X + 100f)
                {
                    return 1;
                }
                return 4;
            }

            public int GetMaxHeight()
            {
                return (int)position.Y;
            }

            public MonoProtoFramework.NewSprites.PaletteSwapInstance PaletteSwapInstance()
            {
                return null;
            }

            public bool IsOnScreen()
            {
                // Rectangle is a struct, so inflating this copy leaves the camera rectangle
                // unchanged; it grows by 32 pixels on each side.
                Rectangle rec = BaseGame.CameraWindowRect;
                rec.Inflate(32, 32);
                return rec.Contains(position.ToPoint());
            }
        }
    }
}
