/*
 * Wandering order that keeps one roaming target point and paths the sim toward it, shifting the
 * point by a random offset whenever the sim's bounds contain it or the sim is already routed to
 * it. The point starts at the sim's centre unless SetStartPoint gave a non-zero one before Init.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
namespace TopDownEditor
{
	public class SimOrder_FlyingRandomWander : SimOrder
	{
		private Point startWander;
		public int Distance = 15;
		public override void Init(ScriptSimBase sim, object inObject)
		{
			base.Init(sim, inObject);
			if (this.startWander == Point.Zero)
			{
				this.startWander = sim.moveComp.Location.Center;
			}
			if (sim is ScriptSim_NPC)
			{
				// NPC sims roam with a 200-pixel step instead of the default 15.
				this.Distance = 200;
			}
		}
		public override SimActivity GetActivity()
		{
			return SimActivity.WALK;
		}
		public override string ToString()
		{
			return "Random wander";
		}
		internal override void DrawDebug(BaseGame game)
		{
			game.DrawColoredRectangle(new Rectangle(this.startWander, new Point(4, 4)), Color.Plum);
			game.DrawLine(Color.White, this.sim.moveComp.Centre, this.startWander.ToVector2(), 2f);
		}
		public void SetStartPoint(Point startpoint)
		{
			this.startWander = startpoint;
		}
		public override void Update()
		{
			if (!this.sim.moveComp.Location.Contains(this.startWander))
			{
				if (this.sim.Destination == this.startWander)
				{
					this.ChooseNewWanderPoint();
					return;
				}
				this.sim.Move(this.startWander.X, this.startWander.Y, SimMovementPathingType.Pathfinding);
			}
			else
			{
				this.ChooseNewWanderPoint();
			}
		}
		private void ChooseNewWanderPoint()
		{
			// With Distance 15 each axis shifts by -15 to 14, building on the previous point
			// rather than on the original start.
			this.startWander.X += BaseGame.randgenerator.Next(-this.Distance, this.Distance);
			this.startWander.Y += BaseGame.randgenerator.Next(-this.Distance, this.Distance);
			// A point off the map is reset 500 pixels inside the crossed edge rather than clamped
			// to it.
			if (this.startWander.X < 0)
			{
				this.startWander.X = 500;
			}
			if (this.startWander.Y < 0)
			{
				this.startWander.Y = 500;
			}
			if (this.startWander.X > GameStatePlayGame.currentMap.PixelWidth)
			{
				this.startWander.X = GameStatePlayGame.currentMap.PixelWidth - 500;
			}
			if (this.startWander.Y > GameStatePlayGame.currentMap.PixelHeight)
			{
				this.startWander.Y = GameStatePlayGame.currentMap.PixelHeight - 500;
			}
		}
	}
}
