/*
 * Makes a sim hover in a figure eight around where it first stood, with movement disabled and
 * particles drifting off, until the player comes within 200 pixels of that spot. The sim then
 * takes a flee-and-disappear order, moves again and sheds particles faster. Nothing in this class
 * clears fleeing.
 */
using System;

using Microsoft.Xna.Framework;

using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor
{
    class WottyzitPersonality : SimPersonality
    {
        bool fleeing;

        /// <summary>
        /// Counts down from 10 to 1 and wraps. The %5 test therefore spawns two particles per ten
        /// updates while hovering, and the %2 test spawns five while fleeing.
        /// </summary>
        int particleFrame;

        /// <summary>
        /// -1 marks an unset start. The first hovering update records the sim's location here, and
        /// both the hover path and the flee distance are measured from it.
        /// </summary>
        private Point startlocation = new Point(-1);

        public InteractType interacttype;

        internal override void Update()
        {
            this.particleFrame--;

            if (this.particleFrame <= 0)
            {
                this.particleFrame = 10;
            }

            if (!fleeing)
            {
                if (this.sim.BrainOrders.IsTop<SimOrder_Idle>() == false)
                {
                    this.sim.BrainOrders.PushToTop<SimOrder_Idle>();
                }

                sim.EnableMove = false;

                if (this.startlocation.X == -1)
                {
                    this.startlocation.X = this.sim.moveComp.Location.X;
                    this.startlocation.Y = this.sim.moveComp.Location.Y;
                }

                // With t in seconds, x swings 60 pixels by cos(2t), while y uses sin(2t)cos(2t),
                // which reaches at most 30 pixels and cycles twice as fast. Together they trace a
                // figure eight every pi seconds.
                this.sim.moveComp.Location.X = this.startlocation.X + (int)(Math.Cos(BaseGame.gametime.TotalGameTime.TotalSeconds * 2) * 60);
                this.sim.moveComp.Location.Y = this.startlocation.Y + (int)((Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 2) * Math.Cos(BaseGame.gametime.TotalGameTime.TotalSeconds * 2)) * 60);

                if (this.particleFrame % 5 == 0)
                {
                    int spriteID = BaseGame.randgenerator.Next(6570, 6578);

                    int z = 3 - (spriteID > 6574 ? spriteID - 6574 : spriteID - 6570);

                    Particle particleFloat = new Particle(new Vector2(this.sim.moveComp.Location.Center.X + BaseGame.randgenerator.Next(-8, 8), this.sim.moveComp.Location.Bottom - 12), new Vector2(0f, BaseGame.randgenerator.Next(10, 50)), Color.White, 10f / 600f, BaseGame.randgenerator.Next(30, 50), true, -1);

                    particleFloat.SetSprite(BaseGame.randgenerator.Next(6570, 6578), SpriteTypes.Standard);

                    GameStatePlayGame.pengine.AddParticle(particleFloat);
                }
            }
            else
            {
                if (this.particleFrame % 2 == 0)
                {
                    Particle particleFloat = new Particle(new Vector2(this.sim.moveComp.Location.Center.X + BaseGame.randgenerator.Next(-8, 8), this.sim.moveComp.Location.Bottom - 12), new Vector2(0f, BaseGame.randgenerator.Next(10, 50)), Color.White, 10f / 600f, BaseGame.randgenerator.Next(30, 50), true, -1);

                    particleFloat.SetSprite(BaseGame.randgenerator.Next(6570, 6578), SpriteTypes.Standard);

                    GameStatePlayGame.pengine.AddParticle(particleFloat);
                }
            }

            if (!fleeing)
            {
                if (Vector2.Distance(this.startlocation.ToVector2(), GameStatePlayGame.player.MovementComp.ActualCollision.Center.ToVector2()) < 200)
                {
                    this.TimeToFlee();
                }
            }
        }

        /// <summary>
        /// Pushes the flee order on top with a distance of 1000, raises normal speed to 4 and
        /// re-enables movement. Setting fleeing stops the hovering and proximity checks in Update.
        /// </summary>
        internal void TimeToFlee()
        {
            this.sim.BrainOrders.PushTopOrder(new SimOrder_FleeAndDisappear() { DistanceFromPlayer = 1000 });
            this.sim.moveComp.NormalSpeed = 4;
            this.sim.EnableMove = true;
            this.fleeing = true;
        }
    }
}
