/*
 * A tornado that eases from beside its owner onto its node and then circles there in a widening
 * orbit. After two seconds' worth of orbit frames, it removes both itself and the item that was on
 * the node at Init.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor.Combat.Items
{
    class PlayerTornado : Item
    {
        private const string SG = "Combat/Characters/Jabberwock";

        private int locationCounter;
        private float wave;
        private Vector2 mainPos;

        private Item itemToDestroy;

        public PlayerTornado() : base(CombatItems.PlayerTornado, 128, 8, false, GroundTypes.Ground, ThrowTypes.Manual, CombatWeaponTypes.None, CollisionZones.Middle)
        {
            Sprite.SetOrigin(new Vector2(32f, 42f));

            Sprite = new NewSprite(SG, "tornado_spin_0");
            Sprite.SetOrigin(35, 62f);
            Sprite.SetAnimation(SG, "tornado_spin", true);
        }

        protected override void ResetForPool()
        {
            locationCounter = 0;
            wave = 0;
            itemToDestroy = null;
        }

        protected override void Update()
        {
            // mainPos closes 5% of the remaining gap each frame. Position orbits mainPos at radius
            // wave, with the angle set by locationCounter / 5.
            mainPos += (Node.BasePosition - mainPos) * 0.05f;
            Position = mainPos + new Vector2((float)Math.Cos(locationCounter / 5f) * wave, (float)Math.Sin(locationCounter / 5f) * wave);

            // Orbit time and radius advance only within 16 units of the node. wave grows by 0.1
            // per frame up to a cap of 16, reached after 160 such frames.
            if (Vector2.Distance(Node.BasePosition, mainPos) < 2 * 8)
            {
                locationCounter++;

                wave = Math.Min(2 * 8f, wave + 0.1f);
            }

            if (locationCounter >= SECOND_SPEED * 2)
            {
                itemToDestroy?.Deactivate();
                Deactivate();
            }

            if (locationCounter % 10 == 5)
            {
                // Random pitch from 0 to 0.18, in steps of 0.02.
                SoundManager.PlayTracked("Combat_Jabber_Tornado_Loop", mainPos, pitch: (float)BaseGame.randgenerator.Next(10) / 50);
            }
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void Init()
        {
            Position = Owner.Position + new Vector2(32, 0);
            mainPos = Position;

            SoundManager.Play("Combat_Jabber_Tornado_Spawn");

            // Captured once at spawn, so the tornado later deactivates this item, not whatever is
            // on the node at the end.
            itemToDestroy = Node.Item;
        }

        protected override void ReachDestination()
        {
            LandOnNode();

            Bounce(new Vector2(0, -5f));
            height = 0;
        }
    }
}
