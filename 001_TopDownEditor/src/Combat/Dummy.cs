/*
 * Runs a practice opponent that never builds stamina, because Update zeroes it on every call. It
 * only sets its idle animation while in the Idle state. The ranged-target flag chooses between two
 * sprite sets and forces the target animation for every animation request. DoMove maps knife moves
 * to a melee, the bomb move to item selection and the charge move to a custom state, and does
 * nothing for any other move. Update also keeps the tutorial block in place during the
 * melee-obstacles tutorial step.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    class Dummy : Character
    {
        /// <summary>
        /// rangedTarget selects the target sprites and makes GetAnimation return "target" for every
        /// request.
        /// </summary>
        bool rangedTarget, createdObstacles;

        public Dummy(Combat combat, CharacterNode.Locations location, bool rangedTarget = false)
            : base(Categories.Character, CombatEntityType.Dummy, combat, location, 50, "shadow_hob_0")
        {
            SpriteGroup = "Combat/Characters/Dummy";
            config.DeathType = DeathTypes.FastRedDissolve;
            if (rangedTarget)
            {
                this.rangedTarget = true;
                Sprite = new NewSprite(heightOverride: 2).SetOrigin(new Vector2(16, 32));
                Sprite_Hit = new NewSprite(SpriteGroup, "target_0", heightOverride: 2).SetOrigin(Sprite.Origin);
            }
            else
            {
                Sprite = new NewSprite(heightOverride: 2).SetOrigin(new Vector2(25, 53));
                Sprite_Hit = new NewSprite(SpriteGroup, "hit_0", heightOverride: 2).SetOrigin(Sprite.Origin);
            }
            this.HealthBar = new HealthBar(this, false);
        }

        public override void DoMove()
        {
            // Move types not listed here start no action at all.
            switch (this.Move.MoveType)
            {
                case CombatMoveType.HobKnifeStrike:
                case CombatMoveType.HobFlurry:
                    Melee("Combat_Knife_Raise");
                    break;
                case CombatMoveType.HobBombNode:
                    SelectItem(Item.CombatItems.Bomb, null, true);
                    break;
                case CombatMoveType.HobGloryCharge:
                    SetState(States.Custom, SubStates.Pre);
                    break;
            }
        }

        protected override string GetAnimation(Animations name)
        {
            // A non-ranged dummy returns "hit" for the Hit animation and "idle" for everything
            // else.
            switch (name)
            {
                default:
                    if (rangedTarget)
                    {
                        return "target";
                    }
                    else if (name == Animations.Hit)
                    {
                        return "hit";
                    }
                    else
                    {
                        return "idle";
                    }
            }
        }

        protected override void Update()
        {
            // Zeroed on every update, so stamina never accumulates on this character.
            Stamina = 0;

            switch (State)
            {
                case States.Idle:
                    SetAnimation(Animations.Idle);
                    break;
            }

            // During the melee-obstacles tutorial step, the obstacle node is refilled with a
            // practice block whenever it is empty. The block is placed on the target's obstacle
            // node, and the emptiness check uses that same node.
            if(this.Combat.Tutorial.State.type == CombatTutorial.TutorialState.Types.MeleeObstacles)
            {
                CharacterNode node = TargetNode.GetObstacleNode();
                if(node.Item == null)
                {
                    var item = Item.Get(this, Move, node, Item.CombatItems.TutorialBlock);
                    item.LandOnNode();
                }
            }
        }
    }
}
