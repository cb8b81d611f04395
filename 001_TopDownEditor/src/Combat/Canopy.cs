/*
 * Builds and animates one piece of foliage canopy for the combat scene. The constructor picks a
 * sprite family from the combat's dungeon type, then a random sprite for the requested location,
 * and sets up a spring. Each Update pushes that spring with the wind at the current position and
 * places the sprite at the position plus the spring's displacement. SetOffset shifts the canopy
 * relative to where it was built. Draw shows it only while Visible, and not in Toughwood from
 * level 7 onward.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
    internal class Canopy : IDraw
    {
        public enum Location
        {
            Left,
            Top,
            Right,
            Back
        }

        /// <summary>
        /// The SW arrays serve every dungeon type other than Midwood and Toughwood; the MW arrays
        /// serve those two.
        /// </summary>
        private static readonly string[] SWFoliageSideSprites = {"sw_foliage_side_0", "sw_foliage_side_1"};

        private static readonly string[] SWFoliageBackSprites =
        {
            "sw_foliage_back_0",
            "sw_foliage_back_1",
            "sw_foliage_back_2",
            "sw_foliage_back_3",
            "sw_foliage_back_4"
        };

        private static readonly string[] SWFoliageTopSprites =
        {
            "sw_foliage_mid_0"
        };

        private static readonly string[] MWFoliageSideSprites =
        {
            "mw_foliage_side_0",
            "mw_foliage_side_1",
            "mw_foliage_side_2"
        };

        private static readonly string[] MWFoliageBackSprites =
        {
            "mw_foliage_back_0",
            "mw_foliage_back_1",
            "mw_foliage_back_2",
            "mw_foliage_back_3",
            "mw_foliage_back_4",
            "mw_foliage_back_5"
        };

        private static readonly string[] MWFoliageTopSprites =
        {
            "mw_foliage_mid_0"
        };

        /// <summary>
        /// Pushed by wind on every Update; its EndPos is added to position so the sprite sways.
        /// </summary>
        private Spring spring;
        /// <summary>
        /// Fixed at construction so SetOffset always measures from the same base point.
        /// </summary>
        private Vector2 originalPosition;
        private Vector2 position;

        private NewSprite sprite;
        /// <summary>
        /// Starts false, so Draw shows nothing until a caller sets it.
        /// </summary>
        public bool Visible;

        public Canopy(Location location, Vector2 position, Combat combat)
        {
            // Midwood and Toughwood share the MW arrays; any other dungeon type falls back to the
            // SW arrays.
            string[] sideSprites = combat.DungeonType == CombatDungeonType.Midwood ||
                                   combat.DungeonType == CombatDungeonType.Toughwood
                ? MWFoliageSideSprites
                : SWFoliageSideSprites;
            string[] backSprites = combat.DungeonType == CombatDungeonType.Midwood ||
                                   combat.DungeonType == CombatDungeonType.Toughwood
                ? MWFoliageBackSprites
                : SWFoliageBackSprites;
            string[] topSprites = combat.DungeonType == CombatDungeonType.Midwood ||
                                  combat.DungeonType == CombatDungeonType.Toughwood
                ? MWFoliageTopSprites
                : SWFoliageTopSprites;
            this.position = position;
            originalPosition = position;
            spring = new Spring();
            spring.Limit = 64;
            spring.Tension = .04f;
            spring.Dampening = .03f;
            // Left and Right share side sprites; Top and Back each draw from their own array.
            switch (location)
            {
                case Location.Left:
                    sprite = new NewSprite("Combat/Background",
                            sideSprites[BaseGame.randgenerator.Next(sideSprites.Length)], 2)
                        .SetOrigin(NewSprite.Origins.MiddleCenter);
                    break;
                case Location.Right:
                    sprite = new NewSprite("Combat/Background",
                            sideSprites[BaseGame.randgenerator.Next(sideSprites.Length)], 2)
                        .SetOrigin(NewSprite.Origins.MiddleCenter);
                    // Right reuses a side sprite mirrored, so it faces the opposite way to a Left
                    // canopy.
                    sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                    break;
                case Location.Top:
                    sprite = new NewSprite("Combat/Background",
                            topSprites[BaseGame.randgenerator.Next(topSprites.Length)], 2)
                        .SetOrigin(NewSprite.Origins.MiddleCenter);
                    // Next(2) yields 0 or 1, so about half of Top canopies are mirrored.
                    if (BaseGame.randgenerator.Next(2) == 1)
                    {
                        sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                    }

                    break;
                case Location.Back:
                    sprite = new NewSprite("Combat/Background",
                            backSprites[BaseGame.randgenerator.Next(backSprites.Length)], 2)
                        .SetOrigin(NewSprite.Origins.MiddleCenter);

                    if (BaseGame.randgenerator.Next(2) == 1)
                    {
                        sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                    }

                    break;
            }
        }

        public void Update()
        {
            // Wind is sampled at the current, offset position rather than at originalPosition.
            spring.Push(GameStatePlayGame.WindPowerStatic(position));
            spring.Update();
            // Both vectors are truncated to integers before summing, e.g. position (10.7, 5.2) and
            // EndPos (3.9, 0.0) give (10, 5) + (3, 0) = (13, 5).
            sprite?.Update(position.ToPoint() + spring.EndPos.ToPoint());
        }

        public void SetOffset(Vector2 offset)
        {
            // Replaces any earlier offset instead of adding to it, so calling with (5, 0) twice
            // still leaves the canopy 5 pixels from its base.
            position = originalPosition + offset;
        }

        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return null;
        }

        public int GetAddress()
        {
            return sprite.Address;
        }

        public virtual int GetMaxHeight()
        {
            // Y is truncated before 200 is added, e.g. Y = 99.8 gives 299.
            return (int) position.Y + 200;
        }

        public int GetLayer()
        {
            return 1;
        }

        public virtual void Draw(BaseGame game)
        {
            if (Visible)
            {
                // Reads the global Combat.Instance rather than the combat passed to the
                // constructor.
                if (Combat.Instance.DungeonType != CombatDungeonType.Toughwood || Combat.Instance.CurrentLevel < 7)
                {
                    sprite?.Draw();
                }
            }
        }

        /// <summary>
        /// Reports on-screen unconditionally, so no visibility culling happens here.
        /// </summary>
        public bool IsOnScreen()
        {
            return true;
        }

        /// <summary>
        /// Left empty, so a partial draw produces nothing.
        /// </summary>
        public void DrawPartial(BaseGame game, int mistHeight)
        {
        }
    }
}
