/*
 * Drops up to ten pieces of produce onto the battlefield during the effigy's active phase, and
 * each one hits the node it lands on. Update spawns a Fruit every 30 frames while mainTime is
 * below 300, steps and prunes the live list, and calls End only once the time limit has passed and
 * every fruit has finished its fade. Each Fruit owns its own four sprites and its own physics, so
 * AddDrawObjects only hands those sprites to the draw list. Hidden halves and shadows stay in the
 * list and rely on their Visible flags.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
    class DruidaEffigy : Effigy
    {
        /// <summary>
        /// Spawning stops once mainTime reaches this; the effigy itself only ends after the last
        /// fruit has finished.
        /// </summary>
        const int TIME_LIMIT = 300;

        List<SpriteIDraw> sprites;
        /// <summary>
        /// Live fruit; an entry is removed on the same frame its Finished flag is set.
        /// </summary>
        List<Fruit> fruit;

        public DruidaEffigy() : base(Modes.Druida)
        {
            fruit = new List<Fruit>(32);
            // Runs once in the constructor, passing the current combat and a factor of 3 to the
            // room loot multiplier.
            CombatGenerator.CurrentRoomLootMultiplier(Combat.Instance, 3);
        }

        protected override void Update()
        {
            // Walks backwards so RemoveAt does not shift entries that have not been updated yet
            // this frame.
            for (int a = fruit.Count - 1; a >= 0; a--)
            {
                fruit[a].Update();

                if (fruit[a].Finished)
                {
                    fruit.RemoveAt(a);
                }
            }

            // The base class increments mainTime after calling Update, so this sees 0, 30, ...,
            // 270, which gives ten spawns in total.
            if (mainTime < TIME_LIMIT && mainTime % 30 == 0)
            {
                // The 60, 120 and 180 ticks always target the three obstacle nodes; the other
                // seven ticks (0, 30, 90, 150, 210, 240, 270) pick an opponent node at random.
                if (mainTime == 60)
                {
                    fruit.Add(new Fruit(Combat.Instance.GetNode(CharacterNode.Locations.ObstacleTop)));
                }
                else if (mainTime == 120)
                {
                    fruit.Add(new Fruit(Combat.Instance.GetNode(CharacterNode.Locations.ObstacleMiddle)));
                }
                else if (mainTime == 180)
                {
                    fruit.Add(new Fruit(Combat.Instance.GetNode(CharacterNode.Locations.ObstacleBottom)));
                }
                else
                {
                    // Next(4) returns 0 to 3, so each of the four opponent nodes has an equal
                    // chance; the default branch covers 3.
                    switch (BaseGame.randgenerator.Next(4))
                    {
                        case 0:
                            fruit.Add(new Fruit(Combat.Instance.GetNode(CharacterNode.Locations.OpponentTop)));
                            break;
                        case 1:
                            fruit.Add(new Fruit(Combat.Instance.GetNode(CharacterNode.Locations.OpponentLeft)));
                            break;
                        case 2:
                            fruit.Add(new Fruit(Combat.Instance.GetNode(CharacterNode.Locations.OpponentRight)));
                            break;
                        default:
                            fruit.Add(new Fruit(Combat.Instance.GetNode(CharacterNode.Locations.OpponentBottom)));
                            break;
                    }
                }
            }

            // Requiring an empty list lets the last fruit, spawned at 270, finish falling,
            // bouncing and fading before the effigy ends.
            if (mainTime >= TIME_LIMIT && fruit.Count == 0)
            {
                End();
            }
        }

        /// <summary>
        /// Every fruit contributes all four sprites each frame; sprite2 and shadow2 stay hidden
        /// until that fruit's first bounce.
        /// </summary>
        protected override void AddDrawObjects(List<IDraw> list)
        {
            foreach (var f in fruit)
            {
                list.Add(f.sprite);
                list.Add(f.sprite2);
                list.Add(f.shadow);
                list.Add(f.shadow2);
            }
        }

        /// <summary>
        /// One falling piece of produce. It drops from 480 pixels above its node, hits whatever is
        /// there on first contact, and splits into two halves that slide apart and bounce. It then
        /// fades out and reports Finished.
        /// </summary>
        class Fruit
        {
            public SpriteIDraw sprite;
            public SpriteIDraw sprite2;
            public SpriteIDraw shadow;
            public SpriteIDraw shadow2;

            /// <summary>
            /// Set once the fade-out completes; the owning effigy removes the fruit on that frame.
            /// </summary>
            public bool Finished { get; private set; }

            bool fadeOut;

            float velocity;
            float shadowFade;
            float height;
            /// <summary>
            /// Horizontal distance of each half from the node; sprite is drawn at -side and sprite2
            /// at +side.
            /// </summary>
            float side;
            float sideVelocity;
            /// <summary>
            /// Counts up by 0.025 per frame after the second landing; Finished is set once it
            /// reaches 1.
            /// </summary>
            float fadeTime;

            CharacterNode node;

            bool bounced;

            Vector2 offset;

            public Fruit(CharacterNode node)
            {
                string fruitType;
                // Next(7) returns 0 to 6, and the default branch handles 6, so each of the seven
                // frames is equally likely.
                switch (BaseGame.randgenerator.Next(7))
                {
                    case 0:
                        fruitType = "gassyapple";
                        break;
                    case 1:
                        fruitType = "heartroot";
                        break;
                    case 2:
                        fruitType = "radish";
                        break;
                    case 3:
                        fruitType = "pear";
                        break;
                    case 4:
                        fruitType = "tomato";
                        break;
                    case 5:
                        fruitType = "turnip";
                        break;
                    default:
                        fruitType = "apple";
                        break;
                }

                sprite = new SpriteIDraw("UI_Cooking/AngledIngredients", fruitType, 2)
                {
                    layer = DrawLayer.PLAYER
                };
                sprite.sprite.SetOrigin(NewSprite.Origins.BottomLeft);

                // Second half of the split fruit. It shares the frame name, so the "_left" and
                // "_right" suffixes apply to matching frames, and it stays invisible until the
                // first landing.
                sprite2 = new SpriteIDraw("UI_Cooking/AngledIngredients", fruitType, 2)
                {
                    layer = DrawLayer.PLAYER,
                    Visible = false
                };
                sprite2.sprite.SetOrigin(NewSprite.Origins.BottomLeft);

                shadow = new SpriteIDraw("Combat/Characters/Shadows", "shadow_fruit", 2)
                {
                    layer = DrawLayer.GROUND
                };
                // Shadows start fully transparent and are faded in by Update.
                shadow.sprite.Color = Color.Black * 0;
                shadow.sprite.SetOrigin(NewSprite.Origins.BottomCenter);
                shadow.sprite.Address = 0;
                shadow2 = new SpriteIDraw("Combat/Characters/Shadows", "shadow_fruit", 2)
                {
                    layer = DrawLayer.GROUND,
                    Visible = false
                };
                shadow2.sprite.Color = Color.Black * 0;
                shadow2.sprite.SetOrigin(NewSprite.Origins.BottomCenter);
                shadow2.sprite.Address = 0;

                this.node = node;

                // Negative height is above the ground. With gravity of 0.1 per frame the fall
                // takes 98 frames (0.1 × 98 × 99 / 2 = 485.1 ≥ 480), landing at a speed of about
                // 9.8.
                height = -480;

                SoundManager.Play("Combat_NightHag_RockFall", 1f, -0.5f);
            }

            public void Update()
            {
                // The fade runs alongside the remaining bounces: 2 − 2 × fadeTime stays at or
                // above 1 for the first 20 frames, then falls to 0 when fadeTime reaches 1, about
                // 40 frames after the second landing.
                if (fadeOut)
                {
                    fadeTime += 0.025f;
                    sprite.sprite.Color = Color.White * (2 - fadeTime * 2);
                    sprite2.sprite.Color = Color.White * (2 - fadeTime * 2);
                    if (fadeTime >= 1f)
                    {
                        Finished = true;
                    }
                }

                // Gravity doubles after the first bounce, so the halves fall back faster than the
                // whole fruit did.
                velocity += bounced ? 0.2f : 0.1f;
                height += velocity;
                // Landing snaps height to 0 so the sprite never sinks below the node.
                if (height >= 0)
                {
                    height = 0;
                    if (bounced)
                    {
                        // Only the second landing swaps in "_landed" frames and starts the fade.
                        // Each lookup is checked first, so a half with no such frame keeps its
                        // current frame.
                        if (!fadeOut)
                        {
                            if (MonoProtoFramework.NewSprites.SpriteSheets.GetSpriteFrame("UI_Cooking/AngledIngredients", sprite.sprite.SpriteFrame.Name + "_landed") != null)
                            {
                                sprite.sprite.SetSprite("UI_Cooking/AngledIngredients", sprite.sprite.SpriteFrame.Name + "_landed");
                            }
                            if (MonoProtoFramework.NewSprites.SpriteSheets.GetSpriteFrame("UI_Cooking/AngledIngredients", sprite2.sprite.SpriteFrame.Name + "_landed") != null)
                            {
                                sprite2.sprite.SetSprite("UI_Cooking/AngledIngredients", sprite2.sprite.SpriteFrame.Name + "_landed");
                            }
                            fadeOut = true;
                        }

                        // Each landing after the first halves both speeds and reverses the
                        // vertical one, so the halves bounce lower and slide less each time; a
                        // landing at about 5 sends a half back up at about 2.5.
                        sideVelocity *= 0.5f;
                        velocity *= -0.5f;
                    }
                    else
                    {
                        // First contact: the fruit launches back up at 5, the halves start
                        // drifting apart at 1 pixel per frame, and this fruit delivers its single
                        // hit.
                        velocity = -5f;
                        sideVelocity = 1f;
                        bounced = true;

                        sprite.sprite.SetSprite("UI_Cooking/AngledIngredients", sprite.sprite.SpriteFrame.Name + "_left");
                        sprite2.sprite.SetSprite("UI_Cooking/AngledIngredients", sprite2.sprite.SpriteFrame.Name + "_right");
                        sprite2.Visible = true;

                        SoundManager.Play("Combat_Hit_Squelch");

                        // The hit borrows the Hob A1 move data with a fixed 10 damage and the
                        // blunt weapon type.
                        CombatMoveData move = CombatData.GetMoveData(CombatEntityType.Hob, CombatMoves.A1);
                        CombatAbilityResults results = new CombatAbilityResults() { Damage = 10 };
                        node.Hit(move, results, CombatWeaponTypes.Blunt);

                        // Any item sitting on the struck node is deactivated as well.
                        if (node.Item != null)
                        {
                            node.Item.Deactivate();
                        }

                        BaseGame.camera.Shake(4);
                    }
                }

                // Shadows reach their 0.3 black alpha after 20 frames, regardless of the fruit's
                // height.
                shadowFade = System.Math.Min(shadowFade + 0.05f, 1f);
                shadow.sprite.Color = Color.Black * 0.3f * shadowFade;
                shadow2.sprite.Color = Color.Black * 0.3f * shadowFade;

                if (bounced)
                {
                    side += sideVelocity;
                    sprite.sprite.SetPosition(node.BasePosition + offset + new Vector2(-side, height));
                    sprite2.sprite.SetPosition(node.BasePosition + offset + new Vector2(side, height));
                    // Each shadow follows its half's horizontal draw position but stays on the
                    // node's ground line.
                    shadow.sprite.Update(new Vector2(sprite.sprite.drawPosition.X, node.BasePosition.Y));
                    shadow2.sprite.Update(new Vector2(sprite2.sprite.drawPosition.X, node.BasePosition.Y));
                    shadow2.Visible = true;
                }
                else
                {
                    sprite.sprite.SetPosition(node.BasePosition + offset + new Vector2(0, height));
                    shadow.sprite.Update(node.BasePosition);
                    shadow2.Visible = false;
                }

                // Stored as a positive distance above the ground.
                sprite.height = (int)-height;
            }

        }
    }
}
