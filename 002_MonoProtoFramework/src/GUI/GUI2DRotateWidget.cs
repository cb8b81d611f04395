/*
 * Tracks and draws a circular angle dial centred in the control rectangle. Update(gameTime,
 * offset) turns the cursor into an angle, UpdateRotationFromMouse adopts that angle as the
 * rotation, and Draw(game, offset, alpha) renders the outline, the angle lines and any limits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI {
	public class GUI2DRotateWidget : GUIControlBase {
		/// <summary>
		/// -1 marks "no limits": Draw shows the yellow limit lines only once SetLimits has stored a
		/// minimum other than -1.
		/// </summary>
		private float minangle = -1f;
		private float maxangle = -1f;
		private Vector2 center;
		private float radius;
		private int segments = 32;

		private float currentangle;
		private float mouseangle;

		public GUI2DRotateWidget(Rectangle loc) {
			controlRect = loc;
			center = new Vector2(controlRect.X + (controlRect.Width / 2), controlRect.Y + (controlRect.Height / 2));
			radius = controlRect.Width / 2f;

			currentangle = 0f;
		}

		public void SetLimits(float min, float max) {
			minangle = min;
			maxangle = max;
		}

		public void SetRotation(float angle) {
			currentangle = angle;
		}

		public void ChangeLocation(int x, int y) {
			controlRect.X = x;
			controlRect.Y = y;
			center.X = x;
			center.Y = y;
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
		}

		public void Draw(BaseGame game, Vector2 offset, float alpha = 0.5f) {
			Vector2 start = VectorMath.GetPositionOnCircle(center, 0, radius);

			for (int i = 1; i <= segments+1; i++) {
				// 360 / segments is integer division, so with 32 segments each step is 11 degrees.
				// The endpoints run 11, 22 … 363, and the last pass (i = 33) carries the outline
				// past the starting point.
				Vector2 end = VectorMath.GetPositionOnCircle(center, i * (360 / segments), radius);
				
				game.DrawLine(Color.White * alpha, end - offset, start - offset, 4.0f);

				start = end;
			}

			game.DrawLine(Color.Lime * alpha, center - offset, VectorMath.GetPositionOnCircle(center, currentangle, radius) - offset, 2.0f);
			game.DrawLine(Color.Red * alpha, center - offset, VectorMath.GetPositionOnCircle(center, mouseangle, radius) - offset, 2.0f);

			if (minangle != -1f) {
				game.DrawLine(Color.Yellow * alpha, center - offset, VectorMath.GetPositionOnCircle(center, minangle, radius) - offset, 2.0f);
				game.DrawLine(Color.Yellow * alpha, center - offset, VectorMath.GetPositionOnCircle(center, maxangle, radius) - offset, 2.0f);
			}
		}

		public void Update(GameTime gameTime, Vector2 offset) {
			// Subtracting offset puts the centre in the same space as the mouse. Adding 180
			// reverses the centre-minus-mouse direction, so the angle points from the centre
			// toward the cursor.
			Vector2 diffvector = center - offset - BaseGame.mouseInput.GetMouseVector();
			mouseangle = VectorMath.GetAngleForVectorInDegrees(diffvector, false) + 180f;
		}

		public float UpdateRotationFromMouse() {
			currentangle = mouseangle;
			return mouseangle;
		}

		public override void Update() {
		}

		public override void UpdateLocation(int x, int y) {
			controlRect.X = x;
			controlRect.Y = y;
			center.X = x;
			center.Y = y;
		}
	}
}
