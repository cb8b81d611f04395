/*
 * Animates 500 arrows along one cubic Bezier spline through p0 to p3, stacked in rows 15 pixels
 * apart, each turned to face the way it moved since the last frame. When testingRotation is set,
 * Draw runs TestingRotation instead, which turns a long rectangle with the mouse and colours a
 * fixed square by whether the two intersect.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MonoProtoFramework
{
	class TestGameStateGameMode : GameStateBase
	{
		List<Arrow> arrows;
		
		int newarrowfrequency = 2;
		int newarrowatzero;
		
		Vector2 p0 = new Vector2(10, 10);
		Vector2 p1 = new Vector2(200, 50);
		Vector2 p2 = new Vector2(453, 5);
		Vector2 p3 = new Vector2(800, 200);
		
		int initialarrowcount = 500;
		
		public override void Initialise (BaseGame game)
		{
			arrows = new List<Arrow>();
			
			BaseGame.EnableDebug = true;
			
			
			for (int i = 0; i < initialarrowcount; i ++)
			{
				// (i % 10) * 0.05 spreads each run of 10 arrows from 0 to 0.45 along the curve.
				arrows.Add(new Arrow(((float)i%10)*0.05f));
			}
			
			rotateTest.Origin = new Vector2(-50f, 0f);
		}
		
		public override void Update (GameTime gameTime, BaseGame game)
		{
			newarrowatzero--;
			
			Vector2 currentpos = new Vector2();
			for (int i = 0; i < arrows.Count; i++)
			{
				// currentpos grows by 15 only after an index divisible by 10, so arrow 0 sits
				// alone at offset 0, arrows 1 to 10 at 15, arrows 11 to 20 at 30, and so on.
				Vector2 v = currentpos + VectorMath.GetPointOnBezierSpline(arrows[i].movement, p0,p1,p2,p3);
				
				arrows[i].Update(v);
				
				if (i%10==0)
					currentpos.Y += 15;
			}
			
			
		}
		
		RotatedRectangle rotateTest = new RotatedRectangle(new Rectangle(50, 50, 1000, 100), VectorMath.ConvertAngleToRadians(  190 ));
		private void TestingRotation(BaseGame game)
		{
			testrotation++;
			if (testrotation>360)
				testrotation = 1;
			
			RotatedRectangle p = new RotatedRectangle(new Rectangle(250, 250, 100, 100), 0f);
			
			// Mouse X is read as degrees, one pixel per degree, replacing the rotation set at
			// construction.
			rotateTest.Rotation = VectorMath.ConvertAngleToRadians(BaseGame.mouseInput.MousePosition.X);
			
			
			Color drawcolor = Color.White;
			game.DrawColoredRectangle(rotateTest, Color.White);
			
			Vector2 d = rotateTest.UpperLeftCorner();
			Vector2 e = rotateTest.UpperRightCorner();
			
			Vector2 f = rotateTest.LowerLeftCorner();
			Vector2 h = rotateTest.LowerRightCorner();
			
			game.DrawLine(drawcolor, d, e, 2f);
			game.DrawLine(drawcolor, h, e, 2f);
			game.DrawLine(drawcolor, h, f, 2f);
			game.DrawLine(drawcolor, d, f, 2f);
			
			// The first outline is always white because drawcolor changes only here; on overlap
			// the square fills red and gets a blue outline.
			if (p.Intersects(rotateTest))
			{
				drawcolor = Color.Blue;
				game.DrawColoredRectangle(p, Color.Red);
			}
			else
			{
				game.DrawColoredRectangle(p, Color.White);
			}
			
			d = p.UpperLeftCorner();
			e = p.UpperRightCorner();
			
			f = p.LowerLeftCorner();
			h = p.LowerRightCorner();
			
			game.DrawLine(drawcolor, d, e, 2f);
			game.DrawLine(drawcolor, h, e, 2f);
			game.DrawLine(drawcolor, h, f, 2f);
			game.DrawLine(drawcolor, d, f, 2f);
			
			game.DrawString(testrotation.ToString(), new Vector2(50, 50), Color.White);
		}

		public override void UpdateDebug(GameTime gameTime)
		{
		}
		
		private bool testingRotation = false;
		private float testrotation = 0f;
		
		public override void Draw (GameTime gameTime, BaseGame game)
		{
			if (testingRotation)
			{
				TestingRotation(game);
			}
			else
			{	
				for (int i = 0; i < arrows.Count; i++)
				{
					arrows[i].Draw(gameTime, game);
				}
			}
		}
		
	}
	
	class Arrow
	{
		static float movementspeed = 0.005f;
		
		
		static Rectangle sourcerect = new Rectangle(0,32,32,32);
		static Vector2 origin = new Vector2(sourcerect.Width/2, sourcerect.Height/2);
		
		Vector2 lastposition;
		Vector2 currentposition;
		
		float rotation;
		
		public float movement; // 0.0f-1.0f along bezier spline
		
		public Arrow()
		{
		}
		
		public Arrow(float movement)
		{
			this.movement = movement;
		}
		
		public void Update(Vector2 newpos)
		{
			
			// On the first Update lastposition is the zero vector, and after movement wraps the
			// arrow jumps back, so the angle for that frame follows the jump.
			lastposition = currentposition;
			currentposition = newpos;
			
			rotation = VectorMath.GetAngleForVectorInDegrees(currentposition-lastposition, false);

			// At 0.005 per Update an arrow passes 1 after about 200 updates and restarts at 0.
			movement += movementspeed;
			
			if (movement > 1f)
			{
				movement = 0f;
			}
			
		}
		
		public void Draw(GameTime gameTime, BaseGame game)
		{
			// origin is the centre of the 32 by 32 source cell, so the arrow turns about its
			// middle.
			game.DrawBackgroundTexture(1, currentposition, sourcerect, Color.White, rotation+90f, origin);
		}
		
	}
}
