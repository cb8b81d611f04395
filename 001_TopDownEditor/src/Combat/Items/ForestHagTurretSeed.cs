using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    /// <summary>
    /// Spawned by forest hag plant turret ability.
    /// </summary>
    class ForestHagTurretSeed : Item
    {
        public ForestHagTurretSeed() : base(CombatItems.ForestHagTurretAttackSeed, 20, 16, true, GroundTypes.None, ThrowTypes.Fly, CombatWeaponTypes.Blunt, CollisionZones.Middle)
        {

        }

        protected override void ResetForPool()
        {

        }

        protected override void Update()
        {

        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {
            // Every animation request shows the same seed sprite; the requested animation and
            // frame are ignored.
            Sprite.SetAnimation(SpriteGroup, "foresthag_attackseed", false);
            targetLocationHeightOffset = 20;

        }

        protected override void ReachDestination()
        {
            CombatHitTypes? hit = Node.GetCharacterAtNode()?.Hit(Move, ApplyAbility(), CombatWeaponTypes.None, null, this);
            if (hit.HasValue)
            {
                // A miss or any other result not listed keeps the seed flying. A block or a hit
                // removes it, and a parry sends it back at the caster.
                switch (hit.Value)
                {
                    case CombatHitTypes.Hit:
                    case CombatHitTypes.Block:
                        SoundManager.PlaySound("Combat_PlantTurret_Hit");
                        Deactivate();
                        break;
                    case CombatHitTypes.Parry:
                        SoundManager.PlaySound("Combat_PlantTurret_Parry", 1f, 1f);
                        Reflect(Node.GetCharacterAtNode());
                        break;
                }
            }
        }
    }
}
