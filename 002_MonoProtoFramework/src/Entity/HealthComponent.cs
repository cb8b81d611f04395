/*
 * Tracks an entity's health. Damage and healing apply at once, damage-over-time effects tick on
 * each update, timed status effects expire, and a health bar is drawn at the entity's projected
 * screen position. CheckHealthState keeps health within 0 to MaxHealth after every direct change;
 * at zero it marks the component Dead and the parent IsDying. New DOTs and status effects are
 * accepted only on a random roll and otherwise show floating "Immune" text.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MonoProtoFramework.Entity
{
    public class HealthComponent : ComponentBase
    {
        /// <summary>
        /// Shared by all instances: each constructor takes the current value and increments it, and
        /// nothing decrements it.
        /// </summary>
        public static int OnscreenIndex = 0;

        private int Health;
        private int _MaxHealth;
        private int DisplayIndex;
        public bool Dead;

        public int CurrentHealth { get { return Health; } }
        public int MaxHealth { get { return _MaxHealth; } }

        public List<DmgOverTime> DOTs = new List<DmgOverTime>();

        public List<StatusEffect> StatusEffects = new List<StatusEffect>();

        /// <summary>
        /// currenthealth is not clamped here, so 80 of 50 stays 80 until the first damage or heal
        /// call clamps it.
        /// </summary>
        public HealthComponent(int maxhealth, int currenthealth)
        {
            Health = currenthealth;
            _MaxHealth = maxhealth;
            DisplayIndex = OnscreenIndex;
            OnscreenIndex++;
        }

        public override void Init()
        {

        }

        public override void Draw(BaseGame game)
        {
            Point p = BaseGame.camera3d.GetProjectPoint(parent.Position);
            parent.HealthDisplay.X = p.X;
            parent.HealthDisplay.Y = p.Y;
            game.DrawColoredRectangle(parent.HealthDisplay, Color.Black);
            // The red bar is scaled by the health fraction of the width minus 2: 15 of 30 health
            // on a 30-pixel display gives 15/30 × 28 = 14 pixels.
            game.DrawColoredRectangle(new Rectangle(p.X, p.Y, (int)((float)Health / (float)MaxHealth * (parent.HealthDisplay.Width - 2)), parent.HealthDisplay.Height - 4), Color.Red);
        }

        public override void Update()
        {

            // Expired entries are collected first and removed afterwards, because removing from a
            // List inside its own foreach throws InvalidOperationException.
            List<StatusEffect> endingStatusEffects = new List<StatusEffect>();

            foreach (StatusEffect se in StatusEffects)
            {
                // Duration is an absolute expiry time, so it is compared with the total game time;
                // -1 never expires.
                if (se.Duration != -1 && se.Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    endingStatusEffects.Add(se);
                }
            }

            foreach (StatusEffect dot in endingStatusEffects)
            {
                StatusEffects.Remove(dot);
            }


            // Status effects expire even after death, but DOTs tick only while alive.
            if (!Dead)
            {
                //do DOts
                List<DmgOverTime> endingDOTs = new List<DmgOverTime>();

                foreach (DmgOverTime dot in DOTs)
                {
                    // A DOT deals no damage on the update in which it is found expired.
                    if (dot.Duration != -1 && dot.Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
                    {
                        endingDOTs.Add(dot);
                    }
                    else
                    {
                        // Damage is applied once per Update call, not per second: a DOT of 5
                        // removes 5 on every update until it expires.
                        Health -= dot.damage;
                    }
                }

                foreach (DmgOverTime dot in endingDOTs)
                {
                    DOTs.Remove(dot);
                }

                // CheckHealthState clamps to zero and sets Dead and IsDying.
                if (Health <= 0)
                {
                    CheckHealthState();
                }
            }

        }

        public void ProcessDamage(DamageComponent dmgcomp)
        {
            Health -= dmgcomp.DamageAmount;
            // Damage that takes health to zero or below sets it to exactly 0.
            CheckHealthState();
        }

        public void ProcessHealing(DamageComponent dmgcomp)
        {
            Health += dmgcomp.DamageAmount;
            // Healing above the maximum is cut back to MaxHealth. Dead is not reset here, so
            // healing after death raises Health while Dead stays true.
            CheckHealthState();
        }

        private void CheckHealthState()
        {
            if (Health <= 0)
            {
                //do some death stuff
                if (parent != null)
                {
                    parent.IsDying = true;
                }
                Dead = true;
                Health = 0;
            }

            if (Health > MaxHealth)
            {
                Health = MaxHealth;
            }
        }

        public void AddDOT(DmgOverTime dmgoverTime)
        {
            // Next(100) returns 0 to 99, and only 91 to 99 pass, so 9 of 100 rolls accept the DOT.
            if (BaseGame.randgenerator.Next(100) > 90)
            {
                DOTs.Add(dmgoverTime);
            }
            else
            {
                // Placed at the last drawn health-bar position, since HealthDisplay only moves in
                // Draw.
                BaseGame.AddTempText(new MovingText("Immune", new Vector2(parent.HealthDisplay.X, parent.HealthDisplay.Y), TextDirection.DOWN, 2, true, Color.Purple));
            }
        }

        public void AddStatusEffect(StatusEffect statuseffect)
        {
            // Uses the same 9-in-100 acceptance roll as AddDOT.
            if (BaseGame.randgenerator.Next(100) > 90)
            {
                StatusEffects.Add(statuseffect);
            }
            else
            {
                BaseGame.AddTempText(new MovingText("Immune", new Vector2(parent.HealthDisplay.X, parent.HealthDisplay.Y), TextDirection.DOWN, 2, true, Color.Purple));
            }
        }
    }
}
