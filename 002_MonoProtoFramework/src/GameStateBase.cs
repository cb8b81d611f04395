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

		public virtual void DrawLighting(BaseGame game)
		{
		}

		public virtual void DrawSceneToLight(GameTime gameTime, BaseGame game)
		{
		}
		
		public virtual void PrepForCameraMove()
		{
		}
	}
}
