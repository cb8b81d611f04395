using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MonoProtoFramework.GUI;


namespace MonoProtoFramework
{
	/// <summary>
	/// Base screen with empty virtual hooks; Update and DrawOverlay drive every control in the
	/// controls list, so overrides should call base to keep them working.
	/// </summary>
	public class GameStateBase
	{
		protected List<GUIControlBase> controls = new List<GUIControlBase>();
		
		public virtual void Initialise(BaseGame game)
		{
		}

		/// <summary>
		/// Controls are updated in list order each frame.
		/// </summary>
		public virtual void Update(GameTime gameTime, BaseGame game)
		{
			for (int i = 0; i < controls.Count; i++)
			{
				controls[i].Update();
			}
		}

		public virtual void Draw(GameTime gameTime, BaseGame game)
		{
		}

		public virtual void Draw3D(GameTime gameTime, BaseGame game)
		{
		}

		public virtual void UpdateDebug(GameTime gameTime)
		{
		}

		/// <summary>
		/// Controls are drawn last, on top of the screen content.
		/// </summary>
		public virtual void DrawOverlay(BaseGame game)
		{
			for (int i = 0; i < controls.Count; i++)
			{
				controls[i].Draw(game);
			}
		}

		/// <summary>
		/// Draws the lights of one light group into the light mask; BaseGame draws group 0.
		/// </summary>
		public virtual void DrawLighting(BaseGame game, int lightGroup)
		{
		}

		public virtual void DrawSceneToLight(GameTime gameTime, BaseGame game)
		{
		}
		
		public virtual void PrepForCameraMove()
		{
		}

		public virtual void Cleanup()
		{
		}

		public virtual void Dispose()
		{
		}

		public virtual bool CheckKeybindings()
		{
			return false;
		}

		public virtual bool GamepadDisabled()
		{
			return false;
		}

		/// <summary>
		/// Whether the state can still be used at a resolution the game does not support.
		/// </summary>
		public virtual bool HasFallbackForUnsupportedResolution()
		{
			return false;
		}

		public virtual void UpdateWhileInactive(GameTime gameTime)
		{
		}

		public virtual void UpdateEvenDuringHitStop(GameTime gameTime, BaseGame game)
		{
		}

		// Hooks for the layered world drawing; a state without a world draws none of them.
		public virtual void DrawToBuffer(BaseGame game)
		{
		}

		public virtual void DrawCloudOverlay(BaseGame baseGame, List<Vector2> cloudEdgePoints, float scale)
		{
		}

		/// <summary>
		/// Draws the lighting mask before it is blurred and returns how many lights it drew.
		/// </summary>
		public virtual int DrawLightingMask_PreBlur(BaseGame game)
		{
			return 0;
		}

		public virtual void DrawLightingMask_PostBlur(BaseGame game)
		{
		}

		public virtual void DrawShadowLayer()
		{
		}

		public virtual void DrawBlurLevelOverlay(BaseGame game)
		{
		}

		/// <summary>
		/// The colour grading the world is drawn with; null for none.
		/// </summary>
		public virtual Renderer.LUTPair GetLUTPair()
		{
			return null;
		}

		public virtual Vector2 WindPower(Vector2 atPosition)
		{
			return Vector2.Zero;
		}

		public virtual void DrawWaterFlow(BaseGame game)
		{
		}

		public virtual void DrawWaterFlowMask(BaseGame game)
		{
		}

		public virtual int WaterSourcesOnScreen()
		{
			return 0;
		}

		/// <summary>
		/// True when IsPositionInterior decides what counts as inside instead of the map.
		/// </summary>
		public virtual bool OverrideIsPositionInterior()
		{
			return false;
		}

		public virtual bool IsPositionInterior(Vector2 position)
		{
			return false;
		}
	}
}
