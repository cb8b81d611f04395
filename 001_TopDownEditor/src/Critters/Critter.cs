/*
 * Base class for ambient animals. UpdateBase runs each subclass's Update and sprite updates only
 * near the camera, removes the animal when it is far away and outside its active hours, and
 * registers it for drawing. It also provides proximity queries for people and pickups, and a
 * cached escape direction taken from a zone polygon. Drawing handles a shadow sprite and a
 * water-bob render mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System.Collections.Generic;

namespace TopDownEditor.Critters
{
	internal abstract class Critter : IDraw
	{
		public int SpawnPointId { get; private set; }
		public bool Remove { get; protected set; }

		/// <summary>
		/// Scratch list shared by all instances, filled and cleared within one EscapeDirection
		/// call.
		/// </summary>
		private static List<Vector2> escapeDirection_temp = new List<Vector2>();
		/// <summary>
		/// 0 means not yet computed; after that it is -1 or 1.
		/// </summary>
		private int escapeDirection;

		protected NewSprite Sprite, SpriteShadow;
		protected Vector2 Position;
		/// <summary>
		/// Height above the ground: the sprite is drawn raised by it while the shadow stays at
		/// Position.
		/// </summary>
		protected float Height;
		protected bool Visible;
		protected DrawLayer layer = DrawLayer.PLAYER;

		protected enum PickupableMoveState { Any, Still, Bouncing }

		public Critter(Vector2 position, int spawnPointId)
		{
			Position = position;
			SpawnPointId = spawnPointId;
			Visible = true;
		}

		protected abstract bool ActiveAtHour(int hour, int season);

		public void UpdateBase()
		{
			if(IsNearScreen())
			{
				Update();
				Sprite.Update(Position + new Vector2(0, -Height));
				SpriteShadow?.Update(Position);
			}
			else if(!ActiveAtHour(GameStatePlayGame.TimeOfDay, GameStatePlayGame.CURRENT_SEASON))
			{
				// Only off-screen animals outside their active hours are removed, so none vanishes
				// in view.
				Remove = true;
			}

			// Draw if on screen.
			if(IsOnScreen())
			{
				// IsOnScreen uses the same 800-pixel margin as IsNearScreen, so every animal that
				// is updated is also queued for drawing.
				GameStatePlayGame.AddExtraDrawObject(this);
			}
		}

		protected abstract void Update();

		/// <summary>
		/// Checks the player first, then permanent sims, then temporary sims on the current map. It
		/// returns the first one within range, not the nearest.
		/// </summary>
		protected Vector2? PersonNearby(Vector2 position, float distance)
		{
			if(Vector2.Distance(GameStatePlayGame.player.MovementComp.Centre, Position) < distance)
			{
				return GameStatePlayGame.player.MovementComp.Centre;
			}

			int mapID = GameStatePlayGame.GetCurrentMapID();
			foreach(ScriptSimBase sim in SimManager.PermanentSims)
			{
				if(sim.CurrentLevel == mapID && Vector2.Distance(sim.moveComp.Centre, Position) < distance)
				{
					return sim.moveComp.Centre;
				}
			}
			foreach(ScriptSimBase sim in SimManager.TemporarySims)
			{
				if(sim.CurrentLevel == mapID && Vector2.Distance(sim.moveComp.Centre, Position) < distance)
				{
					return sim.moveComp.Centre;
				}
			}
			return null;
		}

		protected PickupableObject PickupableNearby(Vector2 position, float distance, PickupableMoveState moveState = PickupableMoveState.Any)
		{
			PickupableObject nearby = null;
			float nearestDistance = float.MaxValue;
			foreach(ScriptableGameObject go in GameStatePlayGame.currentMap.DynamicGameObjects)
			{
				// Bouncing keeps only thrown objects, Still keeps only unthrown ones, and Any
				// keeps both.
				if(go is PickupableObject pickupable
					&& !(moveState == PickupableMoveState.Bouncing && !go.Thrown)
					&& !(moveState == PickupableMoveState.Still && go.Thrown))
				{
					float d = Vector2.Distance(go.Location.Center.ToVector2(), position);
					// Takes the nearest object within distance of the given position; the limit is
					// inclusive.
					if(d <= distance && d < nearestDistance)
					{
						nearestDistance = d;
						nearby = pickupable;
					}
				}
			}
			return nearby;
		}

		/// <summary>
		/// Find where the centre of the given zone is, and use that to determine the direction of escape. An
		/// animal won't retreat into the area it was spawned in.
		/// </summary>
		protected int EscapeDirection(Polygon zone)
		{
			// Computed once and then cached for the animal's lifetime, even if a different zone is
			// passed in later.
			if(escapeDirection == 0)
			{
				foreach(Polygon.Node node in zone.Nodes)
				{
					escapeDirection_temp.Add(node.Position);
				}
				escapeDirection_temp.Sort((a, b) => a.Y > b.Y ? 1 : -1);
				// Sorts the nodes by Y, takes the middle one, and escapes toward its side of the
				// bounds centre. With 5 nodes that is index 2; if its X is left of the centre, the
				// result is -1.
				escapeDirection = escapeDirection_temp[(int)System.Math.Floor(escapeDirection_temp.Count / 2f)].X < zone.Bounds.Center.X ? -1 : 1;
				escapeDirection_temp.Clear();
			}
			return escapeDirection;
		}

		public void Draw(BaseGame game)
		{
			if(Visible)
			{
				// In water, the sprite batch is restarted with a bob effect driven by the frame
				// count (Swans use origin -0.5, others -0.3) and is restored after drawing.
				if(layer == DrawLayer.SPECIAL_IN_WATER)
				{
					float originY = ((Duck)this).Type == Duck.Types.Swan ? -0.5f : -0.3f;
					Renderer.RestartSpriteBatch_WaterBob(true,
						BaseGame.UpdateFrames / 10f,
						Sprite.SpriteFrame.Frame,
						Sprite.SpriteFrame.Texture,
						originY);
				}
				// The shadow is drawn first so the body covers it.
				SpriteShadow?.Draw();
				Sprite.Draw();
				if(layer == DrawLayer.SPECIAL_IN_WATER)
				{
					Renderer.RestartSpriteBatch(true);
				}
			}
		}

		public void DrawPartial(BaseGame game, int mistHeight)
		{
			Sprite.Draw();
		}

		public int GetAddress()
		{
			return 0;
		}
		public int GetLayer()
		{
			return (int)layer;
		}
		public int GetMaxHeight()
		{
			// Sort key for drawing: ground Y plus Height, truncated to ints.
			return (int)Position.Y + (int)Height;
		}

		public bool IsOnScreen()
		{
			return IsNearScreen();
		}

		protected bool IsNearScreen()
		{
			Rectangle r = BaseGame.CameraWindowRect;
			// The 800-pixel margin lets animals keep simulating a little way beyond the visible
			// screen.
			r.Inflate(800, 800);
			return r.Contains(Position);
		}

		public PaletteSwapInstance PaletteSwapInstance()
		{
			return null;
		}
	}
}
