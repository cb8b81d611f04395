/*
 * Drops a balance scale onto the screen and lets it rock until it has bounced off its limits eight
 * times. It then either heals the player to full or damages every opponent in turn. The
 * constructor picks the mode at random but drops healing when the player is already at full
 * health. Update keeps PauseMonsters set while it runs, animates the drop, the tilt physics and
 * the bounce count, and positions the four sprites from the pole outward each frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
    class HyalisEffigy : Effigy
    {
        const int TIME_LIMIT = 300;

        /// <summary>
        /// True means the heal outcome; false means the damage outcome.
        /// </summary>
        bool mode;
        int damage;
        float drop;
        float tilt;
        float velocity;
        int countBounce;
        bool firstBounceShake;
        bool firstWobble;
        int flashTimer;
        bool firstWobbleComplete;

        SpriteIDraw pole;
        SpriteIDraw arms;
        SpriteIDraw left;
        SpriteIDraw right;

        List<Character> characters;

        public HyalisEffigy() : base(Modes.Hyalis)
        {
            mode = BaseGame.randgenerator.Next(2) == 0;

            if (mode && Combat.Instance.Player.HP == Combat.Instance.Player.Stats.Health)
            {
                mode = false;
            }

            if (!mode)
            {
                characters = new List<Character>(4);
                characters.AddRange(Combat.Instance.opponents);
                // Splits 100 damage evenly over the opponents present now; three opponents take 33
                // each.
                damage = (int)(100f / characters.Count);
            }

            // The scale first swings in the direction opposite to the bias Update applies later.
            this.velocity = mode ? 0.02f : -0.02f;

            this.pole = new SpriteIDraw("Combat/UI/Effigy", "hyalis_pole", 2)
            {
                layer = DrawLayer.FLYING
            };
            this.pole.sprite.SetOrigin(35, 140);
            this.arms = new SpriteIDraw("Combat/UI/Effigy", "hyalis_arms", 2)
            {
                layer = DrawLayer.FLYING
            };
            this.arms.sprite.SetOrigin(72, 8);
            this.left = new SpriteIDraw("Combat/UI/Effigy", "hyalis_left", 2)
            {
                layer = DrawLayer.FLYING
            };
            this.left.sprite.SetOrigin(23, 0);
            this.right = new SpriteIDraw("Combat/UI/Effigy", "hyalis_right", 2)
            {
                layer = DrawLayer.FLYING
            };
            this.right.sprite.SetOrigin(23, 0);
        }

        protected override void Update()
        {
            PauseMonsters = true;

            if (drop < 1)
            {
                // The pole takes about ten frames to settle, moving 64 pixels down.
                drop += 0.1f;
                if (drop >= 1)
                {
                    BaseGame.camera.Shake(6);
                    SoundManager.Play("Combat_Hyalis_Impact");
                    SoundManager.Play("Combat_Hyalis_Tilt");
                }
            }
            else
            {
                // A constant bias pulls the tilt toward one side; the clamp keeps it within ±0.5
                // radians.
                velocity += mode ? -0.001f : 0.001f;
                tilt = MathHelper.Clamp(tilt + velocity, -0.5f, 0.5f);

                //Help them get used to it
                if (!firstWobbleComplete)
                {
                    if (!mode && tilt > 0)
                    {
                        velocity -= 0.002f;
                        firstWobble = true;
                    }
                    if (mode && tilt < 0)
                    {
                        velocity += 0.002f;
                        firstWobble = true;
                    }
                    if (firstWobble && ((!mode && tilt <= 0) || (mode && tilt >= 0)))
                    {
                        firstWobbleComplete = true;
                    }
                }
                else if (tilt >= 0.5f || tilt <= -0.5f)
                {
                    // Hitting a limit reverses the swing at 30% of its speed; the seventh and
                    // eighth bounces trigger the flash and the payoff.
                    velocity *= -0.3f;
                    countBounce++;

                    if (!firstBounceShake)
                    {
                        firstBounceShake = true;
                        BaseGame.camera.Shake(2);
                        SoundManager.Play("Combat_Hyalis_Bounce");
                    }
                }

                if (countBounce >= 7)
                {
                    // From the seventh bounce, every piece of the scale is drawn as a solid
                    // colour.
                    this.pole.sprite.SolidColor = true;
                    this.arms.sprite.SolidColor = true;
                    this.left.sprite.SolidColor = true;
                    this.right.sprite.SolidColor = true;
                }
                if (countBounce >= 8)
                {
                    if (mode)
                    {
                        // Heals exactly the missing HP, bringing the player to full.
                        Combat.Instance.Player.Heal(Combat.Instance.Player.Stats.Health - Combat.Instance.Player.HP);
                        End();
                    }
                    else
                    {
                        CombatMoveData move = CombatData.GetMoveData(CombatEntityType.Hob, CombatMoves.S);

                        // In damage mode one opponent is hit each time mainTime is a multiple of
                        // 20, in list order; End follows once the list is empty.
                        if (mainTime % 20 == 0)
                        {
                            CombatAbilityResults results = new CombatAbilityResults() { Damage = damage };
                            characters[0].Hit(move, results, CombatWeaponTypes.Blunt, null, null, HitKnockbacks.Normal, 0f, 1f, false, true);
                            characters.RemoveAt(0);
                        }

                        if (characters.Count == 0)
                        {
                            End();
                        }
                    }

                    // Counts frames since the eighth bounce; drawing stops after five of them
                    // while the hits continue.
                    flashTimer++;
                }
            }

            // Each piece is placed relative to the one before it: the arms 202 pixels above the
            // pole, and each pan 132 pixels out along the arm's rotation and 4 pixels down.
            this.pole.sprite.Update(BaseGame.CameraWindowRect.Center.ToVector2() + new Vector2(0, 32 + drop * 64));
            this.arms.sprite.Update(pole.sprite.drawPosition + new Vector2(0, -202));
            this.arms.sprite.Rotation = tilt;
            this.left.sprite.Update(arms.sprite.drawPosition + new Vector2(0, 4) + VectorMath.Move(arms.sprite.Rotation + MathHelper.Pi, 132));
            this.right.sprite.Update(arms.sprite.drawPosition + new Vector2(0, 4) + VectorMath.Move(arms.sprite.Rotation, 132));
        }

        protected override void AddDrawObjects(List<IDraw> list)
        {
            if (flashTimer < 5)
            { 
                list.Add(left);
                list.Add(right);
                list.Add(arms);
                list.Add(pole);
            }
        }
    }
}
