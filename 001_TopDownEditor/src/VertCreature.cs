/*
 * Models one enemy slot in a HybridCombat encounter: a creature fixed at a screen point that
 * periodically lunges into a lane. Update drives a timer-based state machine: Neutral waits
 * NEXT_ATTACK_TICK_RATE ticks and then attacks for ATTACK_TICK_RATE ticks, unless the lane's
 * crossing node holds a vine or a trap, which instead holds it in Node state. Draw and the hitbox
 * getters move the sprite and hitboxes to the lane or node position matching the state.
 * HasProjectileHit applies damage, and the creature is dropped when its health runs out.
 * CombatCreature, HitArea and Ability are plain data holders.
 */
using Microsoft.Xna.Framework;using System;using System.Collections.Generic;using System.Xml;using MonoProtoFramework; namespace TopDownEditor{
    internal class CombatPosition
    {
        /// <summary>
        /// Neutral waits at its own position, Attacking sits at a lane attack position, and Node is
        /// held at a crossing node's centre.
        /// </summary>
        public enum EnemyState
        {
            Neutral,
            Node,
            Attacking
        }

        /// <summary>
        /// Passed unchanged as the third argument of UI_LedgerBase.DrawBar in Draw.
        /// </summary>
        private const int wheat = 6552;

        private HybridCombat parent;
        public ScriptSim_Creature creature;
        public Point position;
        public bool IsAttacking => state == EnemyState.Attacking;
        /// <summary>
        /// Current hit points; SetCreature overwrites this with the creature's Health, and Hit
        /// lowers it.
        /// </summary>
        public int Health = 3;
        /// <summary>
        /// Counts down once per combat tick; the state changes on the tick where it drops below 0.
        /// </summary>
        public int actionTick = 100;

        private EnemyState state = EnemyState.Neutral;

        /// <summary>
        /// Wait after an attack or a node hold before the next attack; ATTACK_TICK_RATE is how long
        /// an attack, or a node hold, lasts.
        /// </summary>
        int NEXT_ATTACK_TICK_RATE = 400;
        int ATTACK_TICK_RATE = 100;

        public CombatButtonPosition lane;
        /// <summary>
        /// Lanes chosen for the current attack; the code only ever reads index 0, and the list is
        /// cleared at each new attack.
        /// </summary>
        public List<int> lanesForAttack;
        public Microsoft.Xna.Framework.Rectangle HeadHitbox;
        public Microsoft.Xna.Framework.Rectangle BodyHitbox;

        MidNode nodeHit;

        /// <summary>
        /// Receives the attacked lanes when an attack runs its full time; it is not called when a
        /// node ended the attack.
        /// </summary>
        public Action<List<int>> AttackCallback;

        public CombatPosition(Point pos, HybridCombat par)
        {
            parent = par;
            position = pos;
            SetupHitbox();
        }

        /// <summary>
        /// Hitboxes are fixed offsets from position; for example, position (100, 200) gives a head
        /// at (134, 188) sized 32 by 16 and a body at (130, 204) sized 38 by 26.
        /// </summary>
        private void SetupHitbox()
        {
            HeadHitbox = new Rectangle(position + new Point(34, -12), new Point(32, 16));
            BodyHitbox = new Rectangle(position + new Point(30,4), new Point(38, 26));
        }

        /// <summary>
        /// Each call removes one hit point; at 0 or below the creature is cleared, which stops its
        /// updates, drawing and hit checks.
        /// </summary>
        internal void Hit()
        {
            Health--;
            if(Health <= 0)
            {
                creature = null;
            }
        }
           
        /// <summary>
        /// The creature's own Health becomes the starting value and also the maximum that Draw's
        /// health bar compares against.
        /// </summary>
        internal void SetCreature(ScriptSim_Creature creature)
        {
            this.creature = creature;
            Health = creature.Health;
        }

        /// <summary>
        /// Rebuilds the hitboxes every frame so a moved position is picked up. The animation runs
        /// every frame, but the action timer only advances when tickToCombat is true and a creature
        /// is present.
        /// </summary>
        internal void Update(bool tickToCombat)
        {
            SetupHitbox();
            if (creature != null)
            {
                creature.AnimComp.Update(creature);
                // The inflate animation plays only while attacking from a lane other than BPos;
                // every other case walks down.
                SetAnimState(state == EnemyState.Attacking && lane != CombatButtonPosition.BPos ? AnimationState.INFLATE : AnimationState.DOWN_WALK);
            }
            if (tickToCombat && creature != null)
            {
                actionTick--;
                // With actionTick at 100, the switch runs on the 101st tick, when the value
                // reaches -1.
                if(actionTick < 0)
                {
                    switch (state)
                    {
                        // Starts an attack at once and checks the crossing node of the first
                        // chosen lane; a vine or a trap there switches the state to Node before
                        // the attack can land.
                        case EnemyState.Neutral:
                            actionTick = ATTACK_TICK_RATE;
                            state = EnemyState.Attacking;
                            ChooseAttackLane();
                            if (lanesForAttack.Count > 0)
                            {
                                CheckNodeEffect(parent.CheckCrossingNode(lanesForAttack[0], lane));
                            }
                            break;
                        // An attack that ran its full time counts as successful and fires
                        // AttackCallback.
                        case EnemyState.Attacking:
                            ResetForNextAttack(true);
                            break;
                        // A node hold used up that node, so its content is emptied and no attack
                        // result is reported.
                        case EnemyState.Node:
                            nodeHit.content = CombatNodeContent.Empty;
                            ResetForNextAttack(false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Every path back to Neutral waits the longer NEXT_ATTACK_TICK_RATE before the next
        /// attack.
        /// </summary>
        private void ResetForNextAttack(bool successfulattack)
        {
            actionTick = NEXT_ATTACK_TICK_RATE;
            if (successfulattack)
            {
                AttackCallback?.Invoke(lanesForAttack);
            }
            state = EnemyState.Neutral;
        }

        /// <summary>
        /// Maps the slot and the player's lane to an attacked lane. APos hits lane 1 if the player
        /// is in lane 1, and lane 2 otherwise. XPos follows the player in lanes 0 to 2. YPos hits
        /// lane 1 if the player is in lane 1, and lane 0 otherwise. BPos, None and any other player
        /// lane leave the list empty.
        /// </summary>
        private void ChooseAttackLane()
        {
            lanesForAttack.Clear();
            switch (lane)
            {
                default:
                case CombatButtonPosition.None:
                case CombatButtonPosition.BPos:
                    break;
                case CombatButtonPosition.APos:
                    if(parent.playerLane == 1)
                    {
                        lanesForAttack.Add(1);
                    }
                    else if (parent.playerLane == 2)
                    {
                        lanesForAttack.Add(2);
                    } else
                    {
                        lanesForAttack.Add(2);
                    }
                    break;
                case CombatButtonPosition.XPos:
                    if (parent.playerLane == 0)
                    {
                        lanesForAttack.Add(0);
                    }
                    else if (parent.playerLane == 1)
                    {
                        lanesForAttack.Add(1);
                    }
                    else if (parent.playerLane == 2)
                    {
                        lanesForAttack.Add(2);
                    }
                    break;
                case CombatButtonPosition.YPos:
                    if (parent.playerLane == 0)
                    {
                        lanesForAttack.Add(0);
                    }
                    else if (parent.playerLane == 1)
                    {
                        lanesForAttack.Add(1);
                    } else
                    {
                        lanesForAttack.Add(0);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only calls SetNewOverrideAnimState when the wanted state differs from the current
        /// override, so it is not re-issued every frame.
        /// </summary>
        private void SetAnimState(AnimationState state)
        {
            if(creature.AnimComp.TemporaryOverrideAnimState != state)
            {
                creature.AnimComp.SetNewOverrideAnimState(state);
            }
        }

        /// <summary>
        /// Draws nothing once the creature is gone. A BPos slot is always drawn at its own
        /// position; the others move to the lane attack point or the node centre, depending on the
        /// state.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            if (creature == null)
            {
                return;
            }
            bool drawboundarybox = true;
            Point drawpos = position;
            if(lane != CombatButtonPosition.BPos)
            {
                switch (state)
                {
                    case EnemyState.Attacking:
                        // Like the hitbox getters below, stays at its own position if no lane
                        // was chosen.
                        if (lanesForAttack.Count > 0)
                            drawpos = parent.GetPositionForLaneAttack(lanesForAttack[0]);
                        break;
                    case EnemyState.Node:
                        drawpos = nodeHit.LocCenter;
                        break;
                    default:
                        break;
                }
            }
            // The sprite is centred on drawpos and then shifted 50 pixels right; the health bar
            // sits 20 pixels above that.
            creature.AnimComp.activeAnim.Draw(game, new Rectangle(drawpos - (creature.moveComp.Location.Size / new Point(2)) + new Point(50, 0), creature.moveComp.Location.Size), Color.White, null, true);
           UI_LedgerBase.DrawBar(game, Health, creature.Health, wheat, drawpos - creature.moveComp.Location.Size / new Point(2) + new Point(50, -20));
            // Timer bar 100 pixels below drawpos whose width is the fraction of the current phase
            // left; for example, actionTick 50 while attacking gives 50 of 100 pixels.
            game.DrawColoredRectangle(new Rectangle(drawpos + new Point(0, 100), new Point((int)(((float)actionTick / (float)(IsAttacking ? ATTACK_TICK_RATE : NEXT_ATTACK_TICK_RATE)) * 100), 4)), Color.Red);
            if (drawboundarybox)
            {
                game.DrawRectOutline(Color.Red, GetHeadHitboxForState(), 1);
                game.DrawRectOutline(Color.Red, GetBodyHitboxForState(), 1);
            }
        }

        /// <summary>
        /// Head hits are checked first and cost two hit points, and body hits cost one, so a
        /// projectile touching both counts as a head hit. For example, 3 health after a head hit
        /// leaves 1.
        /// </summary>
        internal bool HasProjectileHit(Rectangle projectile)
        {
            if (creature != null)
            {
                if (projectile.Intersects(GetHeadHitboxForState()))
                {
                    Hit();
                    Hit();
                    return true;
                }
                else if (projectile.Intersects(GetBodyHitboxForState()))
                {
                    Hit();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the body's offset from position but re-anchors it to the node centre or the lane
        /// attack point, so hits land where Draw shows the creature.
        /// </summary>
        private Rectangle GetBodyHitboxForState()
        {
            switch (state)
            {
                case EnemyState.Neutral:
                    return BodyHitbox;
                case EnemyState.Node:
                    return new Rectangle((BodyHitbox.Location - position) + nodeHit.LocCenter, BodyHitbox.Size);
                case EnemyState.Attacking:
                    if(lanesForAttack.Count > 0)
                        return new Rectangle((BodyHitbox.Location - position) + parent.GetPositionForLaneAttack(lanesForAttack[0]), BodyHitbox.Size);
                    return BodyHitbox;
                default:
                    return BodyHitbox;
            }
        }

        /// <summary>
        /// Same re-anchoring as the body hitbox, applied to the head rectangle.
        /// </summary>
        private Rectangle GetHeadHitboxForState()
        {
            switch (state)
            {
                case EnemyState.Neutral:
                    return HeadHitbox;
                case EnemyState.Node:
                    return new Rectangle((HeadHitbox.Location - position) + nodeHit.LocCenter, HeadHitbox.Size);
                case EnemyState.Attacking:
                    if (lanesForAttack.Count > 0)
                        return new Rectangle((HeadHitbox.Location - position) + parent.GetPositionForLaneAttack(lanesForAttack[0]), HeadHitbox.Size);
                    return HeadHitbox;
                default:
                    return HeadHitbox;
            }
        }

        /// <summary>
        /// Vine and Trap both hold the creature at the node until the action timer next expires; a
        /// trap also costs one hit point first. Empty, Stamina and any other content leave the
        /// attack going.
        /// </summary>
        internal void CheckNodeEffect(MidNode node)
        {
            switch (node.content)
            {
                default:
                case CombatNodeContent.Empty:
                case CombatNodeContent.Stamina:
                    break;
                case CombatNodeContent.Vine:
                    nodeHit = node;
                    state = EnemyState.Node;
                    break;
                case CombatNodeContent.Trap:
                    Hit();
                    nodeHit = node;
                    state = EnemyState.Node;
                    break;
            }
        }
    }

    /// <summary>
    /// Holds hit areas, a health maximum and four ability slots, with no behaviour of its own.
    /// </summary>
    internal class CombatCreature
    {
        private List<HitArea> HitAreas = new List<HitArea>();
        private int MaxHealth = 3;

        private Ability LightAttack;
        private Ability HeavyAttack;
        private Ability NodeAffector;
        private Ability Special;
    }

    class HitArea
    {
        public Microsoft.Xna.Framework.Rectangle area;
        public HitType hitType;
    }

    /// <summary>
    /// Describes one combat ability by type, amount, animation name and cast time.
    /// </summary>
    class Ability
    {
        public CombatAbilityType combatAbilityType;
        public int amount;
        public string AnimName;
        public int CastTime;

        /// <summary>
        /// Returns true in every case, so this check never blocks a cast.
        /// </summary>
        public bool CanCast()
        {
            return true;
        }

        public void CarryOutEffect()
        {

        }
    }
}
