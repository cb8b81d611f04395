/*
 * Draws a 250x250 overview of the tree canvas in the bottom-right corner and lets the user drag on
 * it to move the camera. Update shows the map only when the canvas does not fit in the window.
 * Draw scales every behaviour box and the camera's view into the map and records MinimapRect.
 * CheckMouseInput converts a press on that rect back into canvas space, so Draw must have run
 * first.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using TopDownEditor.AI;

namespace TopDownEditor
{
	internal class AIEditorEditingTreeMinimap
	{
		public Rectangle MinimapRect;
		public readonly Point MinimapSize = new Point(250, 250);

		public bool IsVisible;

		/// <summary>
		/// Per-axis scale from canvas to map. A 1000x500 canvas gives 0.25 by 0.5.
		/// </summary>
		public Vector2 Scale => MinimapSize.ToVector2() / Parent.TotalCanvasSize.Size.ToVector2();

		public readonly Color BackgroundColor = new Color(64, 64, 64, 255);
		public readonly Color CameraColor = new Color(128, 128, 128, 128);

		internal readonly AIEditorStateEditTree Parent;

		/// <summary>
		/// Set when the left button goes down, so only a drag that begins on the map moves the
		/// camera.
		/// </summary>
		bool StartedMousePressInMap = false;

		internal AIEditorEditingTreeMinimap(AIEditorStateEditTree parent)
		{
			Parent = parent;
		}

		/// <summary>
		/// Shifts negative canvas origins to zero so that canvas coordinates map to non-negative
		/// positions on the map.
		/// </summary>
		protected Point GetMinimapOffset()
		{
			Point offset = Point.Zero;
			if (Parent.TotalCanvasSize.X < 0)
				offset.X = Parent.TotalCanvasSize.X * -1;
			if (Parent.TotalCanvasSize.Y < 0)
				offset.Y = Parent.TotalCanvasSize.Y * -1;

			return offset;
		}

		public bool IsMouseInUse(Point mousePos)
		{
			return MinimapRect.Contains(mousePos);
		}

		public void CheckMouseInput(Point mousePos)
		{
			if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
			{
				StartedMousePressInMap = MinimapRect.Contains(mousePos);
			}

			if (StartedMousePressInMap && BaseGame.mouseInput.mouseLeftPressed && MinimapRect.Contains(mousePos))
			{
				// Example: a canvas at X=-200 that is 1000x500 gives offset (200,0). A press at
				// local (50,50) maps to (200,100), and the camera centres on (0,100).
				var offset = GetMinimapOffset();
				var localPos = mousePos - MinimapRect.Location;
				var worldPos = localPos.ToVector2() / Scale;
				((EditorCamera)Parent.Camera).CenterOn(worldPos.ToPoint() - offset);
			}
		}

		public void Update()
		{
			// Compares a rect of the canvas size placed at the window origin, not at the canvas
			// location.
			IsVisible = !BaseGame.GameWindowRect.Contains(new Rectangle(Point.Zero, Parent.TotalCanvasSize.Size));
		}

		public void Draw(BaseGame game)
		{
			if (!IsVisible)
				return;

			var offset = GetMinimapOffset();
			// The map sits in the bottom-right corner. MinimapRect is set here, so mouse hits use
			// the last drawn position.
			var minimapLocation = new Point(BaseGame.GameWindowRect.Width - MinimapSize.X, BaseGame.GameWindowHeight - MinimapSize.Y);

			MinimapRect = new Rectangle(minimapLocation, MinimapSize);
			game.DrawColoredRectangle(MinimapRect, BackgroundColor);

			foreach (var b in Parent.Behaviours)
			{
				// Colours follow the same rules as the main view: root, unconnected and
				// highlighted child states.
				bool unconnected = Parent.EditingTreeData.UnconnectedBehaviours.Contains(b);
				bool childHighlighted = Parent.EditingBehavioursManager.HighlightChildBehaviours.Contains(b);

				var bgColor = AIEditorStateEditTree.GetBehaviourRectColor(b, b == Parent.EditingTreeData.Root, unconnected, childHighlighted);

				var bPos = (b.EditorBounds.Location + offset).ToVector2();
				var behaviourPos = bPos * Scale;
				var behaviourSize = b.EditorBounds.Size.ToVector2() * Scale;

				var rect = new Rectangle(minimapLocation + behaviourPos.ToPoint(), behaviourSize.ToPoint());
				game.DrawColoredRectangle(rect, bgColor);
			}

			// The camera position is negated, shifted by the same offset and scaled, so the view
			// rectangle lines up with the behaviour boxes.
			var cameraPos = (Parent.Camera.Position * new Point(-1) + offset).ToVector2() * Scale;
			var cameraSize = BaseGame.GameWindowRect.Size.ToVector2() * Scale;

			var cameraRect = new Rectangle(minimapLocation + cameraPos.ToPoint(), cameraSize.ToPoint());


			// The view rectangle is clipped to the map's edges. When the view lies wholly outside
			// the map, nothing is drawn.
			if (MinimapRect.Intersects(cameraRect))
			{
				if (cameraRect.X < MinimapRect.X)
				{
					cameraRect.Width -= (MinimapRect.X - cameraRect.X);
					cameraRect.X = MinimapRect.X;
				}

				if (cameraRect.Right > MinimapRect.Right)
				{
					cameraRect.Width -= (cameraRect.Right - MinimapRect.Right);
				}

				if (cameraRect.Y < MinimapRect.Y)
				{
					cameraRect.Height -= (MinimapRect.Y - cameraRect.Y);
					cameraRect.Y = MinimapRect.Y;
				}

				if (cameraRect.Bottom > MinimapRect.Bottom)
				{
					cameraRect.Height -= (cameraRect.Bottom - MinimapRect.Bottom);
				}

				game.DrawColoredRectangle(cameraRect, CameraColor);
			}
		}
	}
}
