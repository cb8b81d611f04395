/*
 * A slingshot pellet that travels by the base class's throw and bounce movement. It lands at most
 * one hit on what the player's parent checks, and then throws itself back the other way. After a
 * set lifetime it fades out and removes itself from the current map.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    internal class SlingshotBullet : ScriptableGameObject
    {
        private int attackId;
        private SlotMappingNonCombatRanged mapping;

        private MonoProtoFramework.NewSprites.NewSprite sprite;

        /// <summary>
        /// This version's throw carries the bullet's height in its Location, so it keeps none of
        /// its own above it.
        /// </summary>
        private const float height = 0f;

        private bool hit;
        private int life;
        private float alpha;

        public SlingshotBullet()
            : base() { }

        /// <summary>
        /// The mapping tracks XP for the tool that fired the pellet; the pellet starts fully opaque
        /// with 600 updates of life.
        /// </summary>
        public SlingshotBullet(SlotMappingNonCombatRanged mapping, int attackId)
        {
            this.mapping = mapping;
            this.attackId = attackId;

            Updateable = true;
            Location.Size = new Point(24);
            life = 600;
            alpha = 1;

            drawLayer = DrawLayer.FLYING;

            // The middle-centre origin lets the sprite be drawn centred on the position passed to
            // sprite.Update.
            sprite = new MonoProtoFramework.NewSprites.NewSprite("Slingshot", "bullet", 2f).SetOrigin(MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter);
        }

        public override void Draw(BaseGame game)
        {
            sprite.Draw();
        }

        /// <summary>
        /// Movement runs first, so the hit test and the sprite use this update's position.
        /// </summary>
        public override void Update()
        {
            BounceUpdate();

            drawLayer = (height < 0f) ? DrawLayer.BELOWGROUND : DrawLayer.FLYING;

            PlayerEntity player = GameStatePlayGame.player;
            // hit latches after the first hit, so each pellet can score and bounce back only once.
            if (!hit && Thrown)
            {
                // A 6x6 box centred on the pellet, shifted down by twice the height.
                Rectangle temp = new Rectangle(Location.Center.X - 3, Location.Center.Y - 3 + 2 * (int)height, 6, 6);
                
                if (player.parent.CheckForHits(temp, player.MovementComp.Centre, null, false, false))
                {
                    // The first hit only arms XPGainingAction, and later hits through the same
                    // mapping grant tool XP.
                    if (mapping.XPGainingAction)
                    {
                        mapping.GainToolXP();
                    }
                    else
                    {
                        mapping.XPGainingAction = true;
                    }

                    // The throw restarts from the hit point and then turns round, so the pellet
                    // bounces back from the target.
                    RestartThrowFromHere();
                    this.ReverseThrowDirection();

                    SoundManager.PlayTracked("SlingshotHit", Location.Center.ToVector2());
                    hit = true;
                }
            }

            sprite.Update(Location.Center.ToVector2() + new Vector2(0f, 2f * (int)height));

            // Water ends the lifetime at once, and on land it counts down one per update to zero.
            if (InWater)
                life = 0;
            else
                life = Math.Max(0, life - 1);

            // Once life is zero, alpha drops by 0.05 per update in water, which takes 20 updates,
            // or by 0.001 on land, which takes 1000. On land that makes 1600 updates from launch
            // to removal.
            if (life == 0)
                alpha = Math.Max(0, alpha - (InWater ? 0.05f : 0.001f));

            sprite.Color = Color.Lerp(Color.Transparent, Color.White, alpha);

            if (alpha <= 0)
                GameStatePlayGame.currentMap.RemoveDynamicGameObject(this);
        }

        internal override string GetObjectInfo()
        {
            return "Slingshot bullet";
        }

        internal override bool HasSecondThing()
        {
            return false;
        }
    }
}
