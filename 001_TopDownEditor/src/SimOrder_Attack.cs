/*
 * Drives a sim's ranged and melee attacks on the player, one step per Update. Each Update either
 * closes in on the player or, once the player is near, holds position and faces them. It then runs
 * a cycle gated by a one-second cooldown: pull the weapon back a frame at a time until PullBack
 * reaches 0.5, then fire or strike and record the game time. A Trying flag keeps the sim in a
 * started cycle even after the player leaves the opening range. That flag is cleared only at
 * release, and only if the player is then beyond a wider range.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_AttackRanged : SimOrder
    {
        /// <summary>
        /// Seconds required between releases, compared against BaseGame's total game time.
        /// </summary>
        static double TIME_BETWEEN_FIRING = 1.0f;
        private string Text = "Attack Ranged";

        /// <summary>
        /// Starting at -1 makes the first cooldown check pass as soon as total game time exceeds 0
        /// seconds (-1 + 1 = 0).
        /// </summary>
        double LastFired = -1;

        bool TryingToFire = false;

        public override void Update()
        {
            // The 200 range only starts an attack. Once TryingToFire is set, the sim keeps
            // attacking at any distance until a shot goes off with the player beyond 300.
            if((TryingToFire || sim.IsPlayerVisible(200f) == true) && sim.RangedWeapon != null)
            {
                // Moving to its own current location keeps the sim in place while it aims.
                sim.Move(sim.moveComp.Location.X, sim.moveComp.Location.Y);
                sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);

                if (BaseGame.gametime.TotalGameTime.TotalSeconds > LastFired + TIME_BETWEEN_FIRING)
                {
                    TryingToFire = true;
                    this.Text = "Attack Pullback " + sim.RangedWeapon.PullBack.ToString("N2");
                    // Each frame below 0.5 pulls further back. The shot only goes off on a frame
                    // that finds PullBack at 0.5 or more.
                    if (sim.RangedWeapon.PullBack < 0.5f)
                    {
                        sim.RangedWeapon.PullbackBow();
                    }
                    else
                    {
                        if (sim.IsPlayerVisible(300f) == false)
                        {
                            TryingToFire = false;
                        }
                        sim.RangedWeapon.Fire(sim.moveComp, sim);
                        LastFired = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    }
                }
                else
                {
                    Text = "Can't fire";
                }
            }
            else
            {
                Text = "Move towards player";

                if (sim.RangedWeapon != null)
                {
                    sim.RangedWeapon.Reset();
                }
                // The chase target is 50 up and left of the player's centre, and the Reset above
                // drops any partial pullback.
                sim.Move((int)GameStatePlayGame.player.MovementComp.Centre.X - 50, (int)GameStatePlayGame.player.MovementComp.Centre.Y - 50);
            }
        }

        internal override void Draw(MonoProtoFramework.BaseGame game)
        {
            if(sim.RangedWeapon != null)
            {
                sim.RangedWeapon.Draw(game, sim.moveComp);
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public class SimOrder_AttackMelee:SimOrder
    {
        static double TIME_BETWEEN_ATTACK = 1.0f;
        private string Text = "Attack Melee";
        double LastAttacked = -1;

        bool TryingToAttack = false;

        public override void Update()
        {
            // With no melee weapon the order does nothing at all, not even move.
            if(sim.MeleeWeapon == null)
            {
                return;
            }
            sim.MeleeWeapon.Update(sim.moveComp);

            // Same cycle as the ranged order with shorter ranges: 70 to start and 95 to stay
            // committed. The chase below heads straight for the player's centre.
            if (TryingToAttack || sim.IsPlayerVisible(70f) == true)
            {
                sim.Move(sim.moveComp.Location.X, sim.moveComp.Location.Y);
                sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);

                if (BaseGame.gametime.TotalGameTime.TotalSeconds > LastAttacked + TIME_BETWEEN_ATTACK)
                {
                    TryingToAttack = true;
                    this.Text = "Attack Pullback " + sim.MeleeWeapon.PullBack.ToString("N2");
                    if (sim.MeleeWeapon.PullBack < 0.5f)
                    {
                        sim.MeleeWeapon.PullbackWeapon();
                    }
                    else
                    {
                        if (sim.IsPlayerVisible(95f) == false)
                        {
                            TryingToAttack = false;
                        }

                        sim.MeleeWeapon.Attack(sim.moveComp, sim);
                        LastAttacked = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    }
                }
                else
                {
                    Text = "Can't attack";
                }
            }
            else
            {
                Text = "Move towards player";

                sim.MeleeWeapon.Reset();
                sim.Move((int)GameStatePlayGame.player.MovementComp.Centre.X, (int)GameStatePlayGame.player.MovementComp.Centre.Y);
            }
        }

        internal override void Draw(MonoProtoFramework.BaseGame game)
        {
            if(sim.MeleeWeapon != null)
            {
                sim.MeleeWeapon.Draw(game, sim.moveComp);
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
