/*
 * Builds and edits a 320 by 256 grid of 0 and 1 cells with keyboard-triggered generators, and
 * draws every 1 cell as a purple square. Initialise must run first, because Update and Draw index
 * basicmap. Update handles at most one key per frame, the first match in its else-if chain.
 * NumPad2, 4, 5, 6 and 7 only set cells to 1 on top of what is there; NumPad0 clears, NumPad1
 * inverts, NumPad3 fills with noise and R smooths.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MonoProtoFramework
{
	class GameStateGameModeDungeonGen : GameStateBase
	{
		/// <summary>
		/// Indexed [x, y]; GetUpperBound gives the last index, 319 for x and 255 for y, so
		/// Random.Next of it picks 0 to 318 or 0 to 254.
		/// </summary>
		public int[,] basicmap;
		
		public override void Initialise (BaseGame game)
		{
			basicmap = new int[320, 256];
		}
		
		public override void Update (GameTime gameTime, BaseGame game)
		{
			
			if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.NumPad2))
			{
				// Random walk: each segment picks a direction and a length of 1 to 9 steps, and
				// marks every cell it enters.
				int currentx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0)); 
				int currenty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
				int path = 0;
				int lengthcount = 0;
				int curlength = 0;
				
				// The inner loop also advances i, so the limit of 3000 counts painted steps plus
				// segments, not segments alone.
				for (int i = 0; i < 3000; i++)
				{
					path = BaseGame.randgenerator.Next(4);
					curlength = BaseGame.randgenerator.Next(1, 10);
					lengthcount = curlength;
					while (lengthcount > 0)
					{
						switch (path)
						{
							case 0: //up
								currenty--;
								break;
							case 1: //right
								currentx++;
								break;
							case 2: //down
								currenty++;
								break;
							case 3:// left
								currentx--;
								break;
							default:
								break;
						}
						
						// A step outside 0 to 318 (or 0 to 254 for y) is not painted; it ends the
						// segment and jumps to a random coordinate on that axis, so the walk never
						// indexes outside the array.
						if (currentx >= basicmap.GetUpperBound(0) || currentx < 0)
						{
							currentx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
							break;
						}
						
						if (currenty >= basicmap.GetUpperBound(1) || currenty < 0)
						{
							currenty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
							break;
						}
						
						basicmap[currentx, currenty] = 1;
						
						lengthcount--;
						
						i++;
					}
				}
			}
			else if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.NumPad1))
			{
				for(int y = 0; y <= basicmap.GetUpperBound(0); y++)
				{
					for (int x = 0; x <= basicmap.GetUpperBound(1); x++)
					{
						if (basicmap[y, x] == 1)
						{
							basicmap[y,x] = 0;
						}
						else
						{
							basicmap[y,x] = 1;
						}
					}
				}
			}
			else if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.NumPad0))
			{
				for(int y = 0; y <= basicmap.GetUpperBound(0); y++)
				{
					for (int x = 0; x <= basicmap.GetUpperBound(1); x++)
					{
						basicmap[y,x] = 0;
					}
				}
			}
			else if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.NumPad3))
			{
				for(int y = 0; y <= basicmap.GetUpperBound(0); y++)
				{
					for (int x = 0; x <= basicmap.GetUpperBound(1); x++)
					{
						basicmap[y,x] = BaseGame.randgenerator.Next(2);
					}
				}
			}
			else if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.NumPad4))
			{
				int startx = 0;
				int starty = 0;
				
				for (int i = 0; i < 300; i++)
				{
					// Rooms are 8 to 15 cells on each side, and CreateRoom clips any part past the
					// right or bottom edge.
					int roomwidth = 8 + BaseGame.randgenerator.Next (8);
					int roomheight = 8 + BaseGame.randgenerator.Next (8);
					
					startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
					starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
						
					CreateRoom(startx, starty, roomwidth, roomheight);
						
				}
			}
			else if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.NumPad5))
			{
				// Builds a chain: after each room the start moves by that room's own width or
				// height in a random direction, so a move right or down starts exactly at the
				// previous room's far edge.
				int startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
				int starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
				
				for (int i = 0; i < 300; i++)
				{
					int roomwidth = 8 + BaseGame.randgenerator.Next (8);
					int roomheight = 8 + BaseGame.randgenerator.Next (8);
					
					
					
					CreateRoom(startx, starty, roomwidth, roomheight); 
					
					int direction = BaseGame.randgenerator.Next(4);
					
					switch(direction)
					{
						case 0: //Y-Axis Minus
							starty -= roomheight;
							break;
						case 1://X-Axis Plus
							startx += roomwidth;
							break;
						case 2://Y-Axis Plus
							starty += roomheight;
							break;
						case 3://X-Axis Minus
							startx -= roomwidth;
							break;
					}
					
					// A start outside 0 to 318 or 0 to 254 is re-picked at random on that axis,
					// which keeps CreateRoom's start non-negative.
					if (startx >= basicmap.GetUpperBound(0) || startx < 0)
					{
						startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
					}
					
					if (starty >= basicmap.GetUpperBound(1) || starty < 0)
					{
						starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
					}
					
				}
			}
			else if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.NumPad6))
			{
				int startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
				int starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
				// Holds -1 until the first pass, which stores the opposite of the first direction
				// (0 pairs with 2, 1 with 3). It is never updated after that, so the whole batch
				// avoids that one direction; a first roll of 1 (right) stores 3, and no room in
				// the batch goes left.
				int lastdirection = -1;
				
				for (int i = 0; i < 30; i++)
				{
					int roomwidth = 8 + BaseGame.randgenerator.Next (8);
					int roomheight = 8 + BaseGame.randgenerator.Next (8);
					
					
					
					CreateRoom(startx, starty, roomwidth, roomheight); 
					int direction = BaseGame.randgenerator.Next(4);
					
					if (lastdirection == -1)
					{
						if (direction > 1)
							lastdirection = direction-2;
						else
							lastdirection = direction+2;
					}
					
					while (direction == lastdirection)
					{
						direction = BaseGame.randgenerator.Next(4);
					}

					int corridorstartx = 0;
					int corridorstarty = 0;
					// 1 to 4 cells, which is also the gap left between this room and the next.
					int corridorlength = 1+ BaseGame.randgenerator.Next(4);
					
					switch(direction)
					{
						case 0: //Y-Axis Minus
							Console.WriteLine("Going UP");

							// Going up, the corridor starts corridorlength + 8 rows above the
							// room's top and, once lengthened by 8, ends on the row just above it;
							// starty 100 and corridorlength 3 give rows 89 to 99, and with
							// roomheight 10 the next room starts at row 87.
							corridorstarty = starty - (corridorlength + 8);
							starty -= roomheight + corridorlength;
							corridorlength += 8;
							corridorstartx = startx + BaseGame.randgenerator.Next(roomwidth-1);
							break;
						case 1://X-Axis Plus
							Console.WriteLine("Going RIGHT");
							// Going right, the corridor starts on the column just past the room
							// and is exactly as long as the gap; going down does the same with
							// rows, and going left mirrors going up.
							startx += roomwidth + corridorlength;
							corridorstartx = startx - corridorlength;
							corridorstarty = starty + BaseGame.randgenerator.Next(roomheight-1);
							break;
						case 2://Y-Axis Plus
							Console.WriteLine("Going DOWN");
							starty += roomheight + corridorlength;
							corridorstartx = startx + BaseGame.randgenerator.Next(roomwidth-1);
							corridorstarty = starty - corridorlength;
							break;
						case 3://X-Axis Minus
							Console.WriteLine("Going LEFT");
							corridorstartx = startx - (corridorlength+8);
							startx -= roomwidth + corridorlength;
							corridorlength += 8;
							corridorstarty = starty + BaseGame.randgenerator.Next(roomheight-1);
							break;
					}
					// Left and right (odd) give a corridor corridorlength wide and 1 high, up and
					// down a corridor 1 wide and corridorlength high. It is drawn only when its
					// start lies inside the range, and CreateCorridor clips its far end.
					if (corridorstartx >= 0 && corridorstartx < basicmap.GetUpperBound(0) && corridorstarty >= 0 && corridorstarty < basicmap.GetUpperBound(1))
						CreateCorridor(corridorstartx, corridorstarty, direction%2==1?corridorlength:1, direction%2==0?corridorlength:1);
					
					// Here leaving the range re-picks the coordinate and then ends the whole
					// batch, so fewer than 30 rooms may be built.
					if (startx >= basicmap.GetUpperBound(0) || startx < 0)
					{
						startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
						break;
					}
					
					if (starty >= basicmap.GetUpperBound(1) || starty < 0)
					{
						starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
						break;
					}
				}
			}
			else if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.NumPad7))
			{
				List<Rectangle> rectstodraw = new List<Rectangle>();
				int roomwidth = 5;
				int roomheight;
				
				// x advances by 6 per column (the += 5 plus the loop's ++), and y by roomheight +
				// 1, where roomheight is 5 to 9. So each outline's right and bottom walls lie in
				// the column or row just before the next room's walls.
				for (int x = 0; x < basicmap.GetUpperBound(0); x++)
				{
					for (int y = 0; y < basicmap.GetUpperBound(1); y++)
					{
						roomheight = BaseGame.randgenerator.Next (5) + 5;
						rectstodraw.Add(new Rectangle(x,y,roomwidth,roomheight));
						y+=roomheight;
					}
					x+=roomwidth;
				}
				
				foreach(Rectangle r in rectstodraw)
				{
					CreateHollowedRoom(r);
				}
				
			}
			else if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.R))
			{
				// Done in place, so cells later in the scan see earlier flips. A corner cell has
				// only 3 neighbours and never flips with a threshold of 5, and an edge cell, with
				// 5 neighbours, flips only when all of them differ.
				for (int x = 0; x <= basicmap.GetUpperBound(0); x++)
				{
					for (int y = 0; y <= basicmap.GetUpperBound(1); y++)
					{
						if (AreNearbyTilesDifferent(x , y, basicmap[x,y], 5))
						{
							basicmap[x, y] = basicmap[x,y]==0?1:0;
						}
					}
				}
			}
		}
		
		private void CreateHollowedRoom(Rectangle room)
		{
			// Draws the top row and left column always, and the bottom row Y + Height and right
			// column X + Width only when they are below the last index, so an outline spans Width
			// + 1 by Height + 1 cells.
			for(int xloop = room.X; xloop <= basicmap.GetUpperBound(0) && xloop < room.X+room.Width;xloop++)
			{
				basicmap[xloop, room.Y] = 1;
				
				if(room.Y + room.Height < basicmap.GetUpperBound(1))
					basicmap[xloop, room.Y + room.Height] = 1;
			}
			
			for(int yloop = room.Y; yloop <= basicmap.GetUpperBound(1) && yloop < room.Y+room.Height; yloop++)
			{
				basicmap[room.X, yloop] = 1;
				
				if(room.X + room.Width < basicmap.GetUpperBound(0))
					basicmap[room.X + room.Width, yloop] = 1;
			}
		}
		private void CreateRoom(int startx, int starty, int width, int height)
		{
			// Fills [startx, startx + width) by [starty, starty + height), stopping at the last
			// index; a negative start would index outside the array, so every caller keeps it
			// non-negative.
			for(int xloop = startx; xloop <= basicmap.GetUpperBound(0) && xloop < startx+width;xloop++)
			{
				for(int yloop = starty; yloop <= basicmap.GetUpperBound(1)&& yloop < starty+height; yloop++ )
				{
					basicmap[xloop, yloop] = 1;
				}
			}
		}
		
		private void CreateCorridor(int startx, int starty, int width, int height)
		{
			for(int xloop = startx; xloop <= basicmap.GetUpperBound(0) && xloop < startx+width;xloop++)
			{
				for(int yloop = starty; yloop <= basicmap.GetUpperBound(1)&& yloop < starty+height; yloop++ )
				{
					basicmap[xloop, yloop] = 1;
				}
			}
		}
		
		/// <summary>
		/// Counts, among the up to 8 neighbours inside the array, those whose value differs from
		/// tiletype; neighbours past an edge are skipped, not counted.
		/// </summary>
		private bool AreNearbyTilesDifferent(int startx, int starty, int tiletype, int quantity)
		{
			
			int count = 0;
			
			if (startx > 0 && starty > 0)
			{
				if (basicmap[startx-1, starty-1] != tiletype)
				{ count++; }
			}
			if (startx>0)
			{
				if (basicmap[startx-1, starty]!=tiletype)
				{ count++; }
			}
			
			if (startx>0 && starty < basicmap.GetUpperBound(1))
			{
				if (basicmap[startx-1, starty+1]!=tiletype)
				{ count++; }
			}
			
			
			if (startx < basicmap.GetUpperBound(0) && starty > 0)
			{
				if (basicmap[startx+1, starty-1] != tiletype)
				{ count++; }
			}
			if (startx < basicmap.GetUpperBound(0))
			{
				if (basicmap[startx+1, starty]!=tiletype)
				{ count++; }
			}
			
			if (startx < basicmap.GetUpperBound(0) && starty < basicmap.GetUpperBound(1))
			{
				if (basicmap[startx+1, starty+1]!=tiletype)
				{ count++; }
			}
			
			if (starty > 0)
			{
				if (basicmap[startx,starty-1]!=tiletype)
				{ count++; }
			}
			if (starty < basicmap.GetUpperBound(1))
			{
				if (basicmap[startx,starty+1]!=tiletype)
				{ count++; }
			}
			
			return count >= quantity;
		}

		public override void UpdateDebug(GameTime gameTime)
		{
		}
		
		public override void Draw (GameTime gameTime, BaseGame game)
		{
			// Each cell becomes a 4 by 4 pixel square at (x * 4, y * 4), so the grid covers 1280
			// by 1024 pixels.
			Rectangle sizerect = new Rectangle(0,0,4,4);
			Rectangle sourcerect = new Rectangle(0,0,1,1);
			
			
			
			
			for (int x = 0; x <=basicmap.GetUpperBound(0); x++)
			{
				for (int y = 0; y <= basicmap.GetUpperBound(1); y++)
				{
					if (basicmap[x,y] == 1)
					{
						sizerect.X = x*4;
						sizerect.Y = y*4;
						game.DrawBackgroundTexture(0, sizerect, sourcerect, Color.Purple);
					}
				}
			}
			
		}
	}
}
