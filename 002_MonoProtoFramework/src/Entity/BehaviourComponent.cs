/*
 * Turns its entity into an enemy driven by a three-state machine that Update advances once per
 * call. The entity stays idle until the player comes within 300 units, attacks while the player is
 * within 100, and otherwise walks toward the player. Init sets the starting state to IDLE. Draw
 * writes the state description at the entity's health-bar position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.Entity
{
    public class BehaviourComponent : ComponentBase
    {
        BehaviourState state;
        /// <summary>
        /// Drawn as it is; no code in the class changes it when the state changes.
        /// </summary>
        private string BehaviourStateDesc = "Attacking";
        /// <summary>
        /// Frames left before the next shot; 0 means the next ATTACKING update fires.
        /// </summary>
        private int reloadtimer;
        private bool awareofplayer;

        public override void Draw(BaseGame game)
        {
            // HealthDisplay's X and Y are set by HealthComponent.Draw. If that component comes
            // later in the list, this label uses the previous frame's position.
            game.DrawString(BehaviourStateDesc, new Vector2(parent.HealthDisplay.X, parent.HealthDisplay.Y), Color.Black);
        }

        /// <summary>
        /// Awareness latches once: it is never cleared, so after it is set, IDLE leads to ATTACKING
        /// on every later update.
        /// </summary>
        public override void Update()
        {
            //see if player comes into range
            if (!awareofplayer && Vector3.Distance(BaseGame.PlayerPos, parent.Position) < 300)
            {
                awareofplayer = true;
            }

            switch (state)
            {
                case BehaviourState.ATTACKING:

                    //stop attack when player moves beyond a certain range
                    if (Vector3.Distance(BaseGame.PlayerPos, parent.Position) > 100)
                    {
                        // Returning here means the state-change frame neither fires nor moves.
                        state = BehaviourState.MOVING;
                        return;
                    }

                    //attack the player
                    if (reloadtimer == 0)
                    {
                        Vector3 towardsplayer = BaseGame.PlayerPos - parent.Position;
                        towardsplayer.Normalize();
                        // The bullet starts 10 units from the entity's centre, toward the player.
                        BaseGame.projmanager.AddProjectile(Projectile.CreateBullet(parent.Position + towardsplayer * 10, towardsplayer, 2));
                        // The timer is 15 after a shot and counts down once per update, so a shot
                        // fires on every 16th attacking update.
                        reloadtimer = 15;
                    }
                    else if (reloadtimer > 0)
                    {
                        reloadtimer--;
                    }
                    break;
                case BehaviourState.MOVING:

                    //once the player is in range let it attack
                    if (Vector3.Distance(BaseGame.PlayerPos, parent.Position) <= 100)
                    {
                        state = BehaviourState.ATTACKING;
                        return;
                    }

                    Vector3 towardsplayerinMove = BaseGame.PlayerPos - parent.Position;
                    towardsplayerinMove.Normalize();
                    // Moves 0.2 units along the unit direction per update, whatever the distance.
                    parent.Position += towardsplayerinMove * 0.2f;
                    break;
                case BehaviourState.IDLE:
                    // Goes to ATTACKING even when the player is beyond 100 units; the ATTACKING
                    // case then switches to MOVING on the next update.
                    if (awareofplayer)
                    {
                        state = BehaviourState.ATTACKING;
                    }
                    break;

            }
        }

        public override void Init()
        {
            state = BehaviourState.IDLE;
        }
    }
}
