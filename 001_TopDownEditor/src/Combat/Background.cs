/*
 * Builds and runs the layered backdrop of a combat screen: a base fill, corner and bottom backdrop
 * pieces, water overlays, foliage borders, canopies, scattered scenery, light sources, and
 * scrolling clouds for the Jabberwock fight. The constructor creates every sprite once, most of
 * them empty, and collects them into one shared draw list. RandomiseBackdrop then picks the
 * backdrop frames and canopy offsets. Setup picks scenery animations, positions and visibility,
 * and sets the palette from the season; it reads Combat.Instance for the level and the node
 * positions, so that instance and its nodes must exist first. Each frame, Update animates large
 * scenery, canopies and clouds, DrawObjects hands the shared list to the caller, and Draw
 * registers the light sources.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
	class Background
	{
		private const string SpriteGroup = "Combat/Background";

		/// <summary>
		/// Nine frame names per slot, filled with the current biome prefix in the constructor.
		/// RandomiseBackdrop indexes them with BackdropLevel * 3 plus a random 0..2, so every index
		/// from 0 to 8 can be chosen.
		/// </summary>
		private readonly string[] Backgrounds_TL_SW;
		private readonly string[] Backgrounds_TR_SW;
		private readonly string[] Backgrounds_B_SW;

		/// <summary>
		/// Scenery anchor points before doubling. The constructor keys the large and ground scenery
		/// dictionaries by each point times two, so (32, 180) becomes (64, 360), and these thirteen
		/// points give thirteen sprites in each dictionary.
		/// </summary>
		private readonly List<Vector2> SceneryPositions = new List<Vector2>()
		{
			new Vector2(32, 180),
			new Vector2(48, 284),
			new Vector2(112, 292),
			new Vector2(180, 250),
			new Vector2(160, 200),

			new Vector2(196, 104),
			new Vector2(372, 100),
			new Vector2(372, 338),
			new Vector2(450, 200),
			new Vector2(454, 320),
			new Vector2(512, 150),
			new Vector2(580, 262),
			new Vector2(630, 240),
		};

		/// <summary>
		/// Setup picks one of these at random for each large scenery sprite and looks it up in the
		/// group returned by GetSpriteGroup.
		/// </summary>
		private readonly string[] MediumScenery = new string[] { "medium_a", "medium_b", "medium_c", "medium_d", "medium_e", "medium_f" };

		public MonoProtoFramework.NewSprites.PaletteSwapInstance PaletteSwap { get; private set; }

		public SpriteIDraw BlackBackground { get; private set; }

		/// <summary>
		/// Base frame for each backdrop level. RandomiseBackdrop uses the tw set only for Toughwood
		/// and the sw set for every other dungeon type.
		/// </summary>
		private readonly string[] Bases_SW = new string[] { "sw_base_0", "sw_base_1", "sw_base_2" };
		private readonly string[] Bases_TW = new string[] { "tw_base_0", "tw_base_1", "tw_base_2" };

		/// <summary>
		/// Maps the combat level to 0, 1 or 2 in steps of three: levels 1-3 give 0, levels 4-6 give
		/// 1, and higher levels are clamped to 2 (level 10 gives min(2, 3) = 2). Level 0 gives (-1)
		/// / 3 = 0, because integer division truncates toward zero. With no combat instance it
		/// returns 0.
		/// </summary>
		public static int BackdropLevel
		{
			get
			{
				if (Combat.Instance != null)
				{
					return Math.Min(2, (Combat.Instance.CurrentLevel - 1) / 3);
				}
				else
				{
					return 0;
				}
			}
		}

		private SpriteIDraw baseSprite;
		private SpriteIDraw topLeft;
		private SpriteIDraw topRight;
		private SpriteIDraw topLeftWater;
		private SpriteIDraw topRightWater;
		private SpriteIDraw bottom;
		private SpriteIDraw topLeftFoliage;
		private SpriteIDraw topRightFoliage;
		private SpriteIDraw bottomLeftFoliage;
		private SpriteIDraw bottomRightFoliage;

		/// <summary>
		/// Holds every sprite this backdrop draws except the Jabberwock clouds. DrawObjects copies
		/// the list whole, so sprites are hidden through Visible flags rather than removed from it.
		/// </summary>
		private List<IDraw> list;

		private List<Canopy> canopies;

		Combat combat;

		JabberClouds jabberClouds;

		List<LightSource> lightSources;

		/// <summary>
		/// Large and ground scenery use the same doubled keys from SceneryPositions. Tiny scenery
		/// is keyed by jittered grid points, which the constructor makes unique.
		/// </summary>
		Dictionary<Vector2, SpriteIDraw> largeScenery;
		Dictionary<Vector2, SpriteIDraw> tinyScenery;
		Dictionary<Vector2, SpriteIDraw> groundScenery;

		public Background(Combat combat)
		{
			this.combat = combat;

			string biome;
			// Any dungeon type other than Midwood and Toughwood, including Simplewood and
			// Jabberwock, uses the sw prefix.
			switch (combat.DungeonType)
			{			
				case CombatDungeonType.Midwood:

					biome = "mw";
					break;

				case CombatDungeonType.Toughwood:

					biome = "tw";
					break;

				default:

					biome = "sw";
					break;
			}

			jabberClouds = new JabberClouds();

			this.Backgrounds_TL_SW = new string[9];
			this.Backgrounds_TR_SW = new string[9];
			this.Backgrounds_B_SW = new string[9];
			for (int i = 0; i < 9; i++)
			{
				this.Backgrounds_TL_SW[i] = string.Format("{0}_tl_{1}", biome, i);
				this.Backgrounds_TR_SW[i] = string.Format("{0}_tr_{1}", biome, i);
				this.Backgrounds_B_SW[i] = string.Format("{0}_base_bottom_{1}", biome, i);
			}

			// Height -1000000 places the base fill below everything else. Its rectangle (-16, -16,
			// 1312, 752) reaches 16 units past a 1280 by 720 area on every side.
			this.baseSprite = new SpriteIDraw("Pixel", "Pixel", 2) { height = -1000000, layer = DrawLayer.GROUND };
			baseSprite.sprite.Update(new Rectangle(-16, -16, 1280 + 32, 720 + 32));
			this.topLeft = new SpriteIDraw(SpriteGroup, Backgrounds_TL_SW[0], 2) { layer = DrawLayer.GROUND };
			this.topRight = new SpriteIDraw(SpriteGroup, Backgrounds_TR_SW[0], 2) { layer = DrawLayer.GROUND };
			// The bottom piece is built from the last frame index when this biome has that frame,
			// and from an empty sprite otherwise. RandomiseBackdrop later replaces the frame or
			// hides the piece, and resets its height to -50.
			if (SpriteSheets.HasSpriteFrame(SpriteGroup, Backgrounds_B_SW[8]))
			{
				this.bottom = new SpriteIDraw(SpriteGroup, Backgrounds_B_SW[8], 2) { height = -1000, layer = DrawLayer.GROUND };
			}
			else
			{
				this.bottom = new SpriteIDraw() { height = 1000, layer = DrawLayer.GROUND };
			}

			this.topLeftWater = new SpriteIDraw() { layer = DrawLayer.GROUND };
			this.topRightWater = new SpriteIDraw() { layer = DrawLayer.GROUND };
			
			
			// Foliage borders go on the PLAYER layer, not GROUND. If the biome has its own bottom
			// frames, those are used with positions that depend on the dungeon; if not, the top
			// frames are reused, flipped vertically and placed lower.
			this.topLeftFoliage = new SpriteIDraw(SpriteGroup, biome + "_f_tl", 2) { layer = DrawLayer.PLAYER, height = -180 };
			this.topRightFoliage = new SpriteIDraw(SpriteGroup, biome + "_f_tr", 2) { layer = DrawLayer.PLAYER, height = -180 };
			if (SpriteSheets.SpritesByName[SpriteGroup].ContainsKey(biome + "_f_bl"))
			{
				this.bottomLeftFoliage = new SpriteIDraw(SpriteGroup, biome + "_f_bl", 2) { layer = DrawLayer.PLAYER };
				this.bottomRightFoliage = new SpriteIDraw(SpriteGroup, biome + "_f_br", 2) { layer = DrawLayer.PLAYER };

				if (combat.DungeonType == CombatDungeonType.Toughwood)
				{
					// For Toughwood, bottom-left goes to (-16, 432) and bottom-right to (656,
					// 432). Other biomes with bottom frames use y = 464 for both.
					bottomLeftFoliage.sprite.Update(new Vector2(-16, 12 * 36));
					bottomRightFoliage.sprite.Update((new Vector2(640, 512) + new Vector2(16, -80)));
				}
				else
				{
					bottomLeftFoliage.sprite.Update(new Vector2(-16, 29 * 16));
					bottomRightFoliage.sprite.Update((new Vector2(640, 512) + new Vector2(16, -48)));
				}
			}
			else
			{
				this.bottomLeftFoliage = new SpriteIDraw(SpriteGroup, biome + "_f_tl", 2) { layer = DrawLayer.PLAYER };
				this.bottomLeftFoliage.sprite.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically;
				this.bottomRightFoliage = new SpriteIDraw(SpriteGroup, biome + "_f_tr", 2) { layer = DrawLayer.PLAYER };
				this.bottomRightFoliage.sprite.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically;

				// The flipped top frames land at (-16, 528) and (656, 528).
				this.bottomLeftFoliage.sprite.Update(new Vector2(-16, 16 * 33));
				this.bottomRightFoliage.sprite.Update((new Vector2(640, 512) + new Vector2(16, 16)));
			}

			topLeft.sprite.Update(new Vector2(-16, -16));
			topLeftWater.sprite.Update(new Vector2(-16, -16));
			topLeftFoliage.sprite.Update(new Vector2(-16, -16));
			bottomLeftFoliage.height = -512;
			bottomRightFoliage.height = -512;
			topRight.sprite.Update((new Vector2(640, 0) + new Vector2(16, -16)));
			topRightWater.sprite.Update((new Vector2(640, 0) + new Vector2(16, -16)));
			topRightFoliage.sprite.Update((new Vector2(640, 0) + new Vector2(16, -16)));

			// This sprite is not added to list, so DrawObjects never hands it out; whoever reads
			// the property must draw it.
			BlackBackground = new SpriteIDraw("Pixel", "Pixel", 1500) { layer = DrawLayer.GROUND };
			BlackBackground.sprite.Color = Microsoft.Xna.Framework.Color.Black;
			BlackBackground.sprite.Update(new Vector2(-32), null);

			// DrawObjects appends sprites in this order. The scenery sprites and canopies are
			// appended later, once the constructor has built them.
			list = new List<IDraw>() { baseSprite, bottom, topLeft, topRight, topLeftFoliage, topRightFoliage, bottomLeftFoliage, bottomRightFoliage, topLeftWater, topRightWater };

			lightSources = new List<LightSource>();

			// Inflate grows each side by 256 units, so (0, 128, 384, 256) becomes (-256, -128,
			// 896, 768).
			Rectangle r = new Rectangle(0, 128, 12 * 32, 8 * 32);
			r.Inflate(8 * 32, 8 * 32);
			lightSources.Add(new LightSource(r, LightSource.Colors[LightSource.LightColors.BlueRuneGlow], LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0));

			r = new Rectangle(23 * 32, 6 * 32, 180, 128);
			r.Inflate(8 * 32, 8 * 32);
			lightSources.Add(new LightSource(r, LightSource.Colors[LightSource.LightColors.BlueRuneGlow], LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0));

			r = new Rectangle(35 * 32, 5 * 32, 96, 64);
			r.Inflate(8 * 32, 8 * 32);
			lightSources.Add(new LightSource(r, LightSource.Colors[LightSource.LightColors.BlueRuneGlow], LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0));

			canopies = new List<Canopy>(16);
			// Each canopy position is divided by 32 and then doubled, so (1600, 2048) becomes
			// (100, 128).
			canopies.Add(new Canopy(Canopy.Location.Left, new Vector2(1600, 2048) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Top, new Vector2(4480, 960) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Left, new Vector2(7360, 640) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Top, new Vector2(9920, 0) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Right, new Vector2(12800, 448) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Top, new Vector2(16000, 768) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Right, new Vector2(18880, 1600) / 32 * 2, combat));

			canopies.Add(new Canopy(Canopy.Location.Back, new Vector2(0, 1280) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Back, new Vector2(1728, 768) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Back, new Vector2(4096, 0) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Back, new Vector2(6272, 512) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Back, new Vector2(13760, 0) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Back, new Vector2(15360, 512) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Back, new Vector2(17536, 320) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Back, new Vector2(19520, 960) / 32 * 2, combat));
			canopies.Add(new Canopy(Canopy.Location.Back, new Vector2(20480, 1600) / 32 * 2, combat));

			
			largeScenery = new Dictionary<Vector2, SpriteIDraw>(SceneryPositions.Count);
			tinyScenery = new Dictionary<Vector2, SpriteIDraw>(SceneryPositions.Count);
			groundScenery = new Dictionary<Vector2, SpriteIDraw>(SceneryPositions.Count);

			// Large and ground scenery start as empty sprites; Setup gives them animations and
			// positions.
			foreach (Vector2 v in SceneryPositions)
			{
				largeScenery.Add(v * 2, new SpriteIDraw() { layer = DrawLayer.PLAYER });
				groundScenery.Add(v * 2, new SpriteIDraw() { layer = DrawLayer.GROUND });
				
			}
			// Tiny scenery is spread on a 96-unit grid of 14 columns (0 to 1248) by 8 rows (0 to
			// 672). Each cell is jittered by -40..39 and then yields four points offset by ±16,
			// for 448 entries in total.
			for (int j = 0; j < 1280; j += 96)
			{
				for (int i = 0; i < 720; i += 96)
				{
					Vector2 v = new Vector2(j - 40 + BaseGame.randgenerator.Next(80), i - 40 + BaseGame.randgenerator.Next(80));
					
					for(int x = -16; x <= 16; x += 32)
					{
						for (int y = -16; y <= 16; y += 32)
						{
							Vector2 v2 = v + new Vector2(x, y);
							// Jittered cells can overlap, and Dictionary.Add throws on a duplicate
							// key. A colliding point is therefore moved right one unit at a time
							// until its key is free.
							while (tinyScenery.ContainsKey(v2))
							{
								v2.X++;
							}
							tinyScenery.Add(v2, new SpriteIDraw() { layer = DrawLayer.GROUND }); 
						}
					}
				}
			}

			list.AddRange(largeScenery.Values);
			list.AddRange(groundScenery.Values);
			list.AddRange(tinyScenery.Values);
			list.AddRange(canopies);

			// One palette instance is shared by the base, the two top corners and every scenery
			// sprite. The single Set call at the end of Setup therefore recolours all of them
			// together.
			PaletteSwap = new PaletteSwapInstance("CombatEnvironment");

			this.baseSprite.PaletteSwap = this.PaletteSwap;
			this.topLeft.PaletteSwap = this.PaletteSwap;
			this.topRight.PaletteSwap = this.PaletteSwap;

			foreach (var v in largeScenery)
			{
				v.Value.PaletteSwap = this.PaletteSwap;
			}
			foreach (var v in groundScenery)
			{
				v.Value.PaletteSwap = this.PaletteSwap;
			}
			foreach (var v in tinyScenery)
			{
				v.Value.PaletteSwap = this.PaletteSwap;
			}
		}

		public void RandomiseBackdrop(bool jabberwock)
		{
			// The Jabberwock backdrop uses fixed j_ frames and hides the canopies, the water
			// overlays and all four foliage borders.
			if (jabberwock)
			{
				foreach (var v in canopies)
				{
					v.Visible = false;
				}
				topLeftWater.Visible = false;
				topRightWater.Visible = false;
				bottom.Visible = true;
				bottom.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, "j_base_bottom_0");
				topLeft.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, "j_tl");
				topRight.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, "j_tr");
				baseSprite.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, "j_base_0");

				topLeftFoliage.Visible = false;
				topRightFoliage.Visible = false;
				bottomLeftFoliage.Visible = false;
				bottomRightFoliage.Visible = false;
			}
			else
			{
				topLeftFoliage.Visible = true;
				topRightFoliage.Visible = true;
				bottomLeftFoliage.Visible = true;
				bottomRightFoliage.Visible = true;

				// The base frame depends only on the level; the corner frame index adds a random
				// part. Level 1 with a random 2 gives n = 0 * 3 + 2 = 2, and any level from 7 up
				// gives n = 6 to 8.
				int n = BackdropLevel;

				baseSprite.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, combat.DungeonType == CombatDungeonType.Toughwood ? Bases_TW[n] : Bases_SW[n]);
				n *= 3;
				n += BaseGame.randgenerator.Next(3);
				topLeft.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, Backgrounds_TL_SW[n]);
				topRight.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, Backgrounds_TR_SW[n]);
				// Not every backdrop index has a bottom frame, so the bottom piece is hidden when
				// its frame is missing.
				if(SpriteSheets.HasSpriteFrame(SpriteGroup, Backgrounds_B_SW[n]))
				{
					bottom.Visible = true;
					bottom.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, Backgrounds_B_SW[n]);
				}
				else
				{
					bottom.Visible = false;
				}

				// Each water frame is looked up by the corner frame name plus _water, with true as
				// the third argument. Both overlays are set visible whatever the lookup returns.
				SpriteFrame water = SpriteSheets.GetSpriteFrame(SpriteGroup, Backgrounds_TL_SW[n] + "_water", true);
				topLeftWater.sprite.SpriteFrame = water;
				topLeftWater.Visible = true;

				water = SpriteSheets.GetSpriteFrame(SpriteGroup, Backgrounds_TR_SW[n] + "_water", true);
				topRightWater.sprite.SpriteFrame = water;
				topRightWater.Visible = true;

				foreach (var v in canopies)
				{
					v.Visible = true;
					// Each canopy gets a random offset of -16..15 on each axis. Midwood canopies
					// are also lifted by 32, or by 80 from level 7 on.
					Vector2 canopyOffset = new Vector2(-16 + BaseGame.randgenerator.Next(32), -16 + BaseGame.randgenerator.Next(32));

					if (combat.DungeonType == CombatDungeonType.Midwood)
					{
						v.SetOffset(canopyOffset + new Vector2(0, combat.CurrentLevel >= 7 ? -80 : -32));
					}
					else
					{
						v.SetOffset(canopyOffset);
					}
				}
			}

			// These heights are reset in both branches, overriding the -1000 or 1000 the
			// constructor gave the bottom piece.
			topLeft.height = -50;
			topRight.height = -50;
			bottom.height = -50;

			// The bottom piece is moved and given a fixed negative y origin only once it has a
			// frame.
			if(bottom.sprite.SpriteFrame != null)
			{
				bottom.sprite.Update(new Vector2(-16, -16));
				bottom.sprite.Origin = new Vector2(0, -13 * 16);
			}
		}

		/// <summary>
		/// Chooses the scenery sprite group from the dungeon type and BackdropLevel. Toughwood and
		/// any other type not listed use the Toughwood groups, and any level other than 0 or 1 uses
		/// set 3. The level comes from Combat.Instance, not from the combat argument.
		/// </summary>
		public static string GetSpriteGroup(Combat combat)
		{
			switch (combat.DungeonType)
			{
				case CombatDungeonType.Simplewood:

					switch (BackdropLevel)
					{
						case 0:

							return "Combat/Scenery/Simplewood1";

						case 1:

							return "Combat/Scenery/Simplewood2";

						case 2:
						default:

							return "Combat/Scenery/Simplewood3";
					}

				case CombatDungeonType.Midwood:

					switch (BackdropLevel)
					{
						case 0:

							return "Combat/Scenery/Midwood1";

						case 1:

							return "Combat/Scenery/Midwood2";

						case 2:
						default:

							return "Combat/Scenery/Midwood3";
					}

				default:

					switch (BackdropLevel)
					{
						case 0:

							return "Combat/Scenery/Toughwood1";

						case 1:

							return "Combat/Scenery/Toughwood2";

						case 2:
						default:

							return "Combat/Scenery/Toughwood3";
					}

				
			}
		}

		public void Setup(Combat combat, bool jabberwock)
		{
			int level = Combat.Instance.CurrentLevel;

			string spriteGroup = GetSpriteGroup(combat);

			// For the Jabberwock fight all scenery is hidden, and its animations are left as they
			// were.
			if (jabberwock)
			{
				foreach (var v in largeScenery)
				{
					v.Value.Visible = false;
				}
				foreach (var v in groundScenery)
				{
					v.Value.Visible = false;
				}
				foreach (var v in tinyScenery)
				{
					v.Value.Visible = false;
				}
			}
			else
			{
				foreach (var v in largeScenery)
				{
					v.Value.Visible = true;
				}
				foreach (var v in groundScenery)
				{
					v.Value.Visible = true;
				}
				foreach (var v in tinyScenery)
				{
					v.Value.Visible = true;
				}

				// Each large sprite gets a random medium animation, an origin at its horizontal
				// centre and 90% of its height, and a position within -24..23 of its key on each
				// axis. A sprite within 48 units of any node's base position has its animation
				// cleared with UnsetAnimation.
				foreach(var v in largeScenery)
				{
					int a = BaseGame.randgenerator.Next(3);
					v.Value.sprite.SetAnimation(spriteGroup, MediumScenery[BaseGame.randgenerator.Next(MediumScenery.Length)], true);
					v.Value.sprite.SetOrigin(new Vector2(v.Value.sprite.SpriteFrame.SourceSize.X / 2, v.Value.sprite.SpriteFrame.SourceSize.Y * 0.9f));
					v.Value.sprite.SetPosition(v.Key + new Vector2(-24, -24) + new Vector2(BaseGame.randgenerator.Next(48), BaseGame.randgenerator.Next(48)));
					foreach (var node in Combat.Instance.allNodes)
					{
						if (Vector2.Distance(node.BasePosition, v.Value.sprite.drawPosition) < 48)
						{
							v.Value.sprite.UnsetAnimation();
							break;
						}
					}
				}
				// Ground scenery is placed the same way, but it starts at a random point
				// 0.00..0.99 in its animation and is cleared within 96 units of a node.
				foreach (var v in groundScenery)
				{
					v.Value.sprite.SetAnimation(spriteGroup, "ground", true);
					v.Value.sprite.SetOrigin(new Vector2(v.Value.sprite.SpriteFrame.SourceSize.X / 2, v.Value.sprite.SpriteFrame.SourceSize.Y * 0.9f));
					v.Value.sprite.SetPosition(v.Key + new Vector2(-24, -24) + new Vector2(BaseGame.randgenerator.Next(48), BaseGame.randgenerator.Next(48)));
					v.Value.sprite.Animation.SetFrameLerp((float)(BaseGame.randgenerator.Next(100) / 100.0f), v.Value.sprite);
					foreach (var node in Combat.Instance.allNodes)
					{
						if (Vector2.Distance(node.BasePosition, v.Value.sprite.drawPosition) < 96)
						{
							v.Value.sprite.UnsetAnimation();
							break;
						}
					}
				}

				// Tiny sprites are handled in runs of four, in enumeration order. The first sprite
				// of each run draws a shared offset of -48..47 and a 1-in-16 chance of the
				// tiny_alt animation, and the next three reuse both.
				int count = 0;
				bool extra = false;
				Vector2 offset = Vector2.Zero;
				foreach (var v in tinyScenery)
				{
					if (count % 4 == 0)
					{
						offset = new Vector2(-48, -48) + new Vector2(BaseGame.randgenerator.Next(96), BaseGame.randgenerator.Next(96));
						extra = BaseGame.randgenerator.Next(16) == 0;
					}
					v.Value.sprite.SetAnimation(spriteGroup, extra ? "tiny_alt" : "tiny");
					v.Value.sprite.Update();
					Vector2 p = (v.Key + offset + new Vector2(-12, -12) + new Vector2(BaseGame.randgenerator.Next(24), BaseGame.randgenerator.Next(24)));
					// The frame index comes from the sprite's 16-unit cell. The double modulo
					// keeps negative sums in range: at p = (-20, 5), i = -1 + 0 = -1, and with 4
					// frames ((-1 % 4) + 4) % 4 = 3.
					int i = (int)(p.X / 16) + (int)(p.Y / 16);
					v.Value.sprite.SetAnimationFrame(((i % v.Value.sprite.Animation.TotalFrames) + v.Value.sprite.Animation.TotalFrames) % v.Value.sprite.Animation.TotalFrames);
					v.Value.sprite.SetOrigin(new Vector2(v.Value.sprite.SpriteFrame.SourceSize.X / 2, v.Value.sprite.SpriteFrame.SourceSize.Y * 0.9f));
					v.Value.sprite.SetPosition(p);
					// Unlike the other two passes, this distance test uses the computed point p.
					foreach (var node in Combat.Instance.allNodes)
					{
						if (Vector2.Distance(node.BasePosition, p) < 48)
						{
							v.Value.sprite.UnsetAnimation();
							break;
						}
					}

					count++;
				}
			}

			// Season 1 maps to palette 1, season 2 to 0, season 3 to 2, and any other value to 3.
			this.PaletteSwap.Set(0, GameStatePlayGame.CURRENT_SEASON == 1 ? 1 : GameStatePlayGame.CURRENT_SEASON == 2 ? 0 : GameStatePlayGame.CURRENT_SEASON == 3 ? 2 : 3);
		}

		/// <summary>
		/// Only the large scenery sprites are updated each frame; ground and tiny sprites keep the
		/// state Setup gave them. The clouds scroll in every dungeon, even though only the
		/// Jabberwock dungeon draws them.
		/// </summary>
		public void Update()
		{
			foreach (var v in largeScenery)
			{
				v.Value.sprite.Update(null);
			}

			foreach (var v in canopies)
			{
				v.Update();
			}

			jabberClouds.Update();
		}

		/// <summary>
		/// Appends the whole shared list on every call. Nothing here clears listToAddTo.
		/// </summary>
		public void DrawObjects(List<IDraw> listToAddTo)
		{
			listToAddTo.AddRange(list);
			if (combat.DungeonType == CombatDungeonType.Jabberwock)
				jabberClouds.Draw(listToAddTo);
		}

		/// <summary>
		/// Adds the three light sources again on every call.
		/// </summary>
		public void Draw()
		{
			foreach (var v in lightSources)
			{
				GameStatePlayGame.AddNewLightSource(v);
			}
		}

		/// <summary>
		/// Three cloud rows scroll left at different speeds past a fixed moon. Each row is tiled
		/// from copies of a single frame.
		/// </summary>
		class JabberClouds
		{
			float foreX = 0;
			float midX = 0;
			float backX = 0;
			SpriteIDraw[] fore;
			SpriteIDraw[] mid;
			SpriteIDraw[] back;
			SpriteIDraw moon;

			/// <summary>
			/// Creates eleven fore clouds, three mid clouds and three back clouds at heights -600,
			/// -700 and -800, with the moon at -900.
			/// </summary>
			public JabberClouds()
			{
				SpriteSheets.GetSpriteFrame(SpriteGroup, "j_moon").DoNotTransform_ThisIsForAllUsesOfThisSpriteFrame();
				SpriteSheets.GetSpriteFrame(SpriteGroup, "j_cloud_0").DoNotTransform_ThisIsForAllUsesOfThisSpriteFrame();
				SpriteSheets.GetSpriteFrame(SpriteGroup, "j_cloud_1").DoNotTransform_ThisIsForAllUsesOfThisSpriteFrame();
				SpriteSheets.GetSpriteFrame(SpriteGroup, "j_cloud_2").DoNotTransform_ThisIsForAllUsesOfThisSpriteFrame();

				moon = new SpriteIDraw(SpriteGroup, "j_moon", 2) { layer = DrawLayer.GROUND, height = -900 };
				fore = new SpriteIDraw[11];
				mid = new SpriteIDraw[3];
				back = new SpriteIDraw[3];

				for (int i = 0; i < fore.Length; i++)
				{
					fore[i] = new SpriteIDraw(SpriteGroup, "j_cloud_0", 2) { layer = DrawLayer.GROUND, height = -600 };
				}
				for (int i = 0; i < mid.Length; i++)
				{
					mid[i] = new SpriteIDraw(SpriteGroup, "j_cloud_1", 2) { layer = DrawLayer.GROUND, height = -700 };
				}
				for (int i = 0; i < back.Length; i++)
				{
					back[i] = new SpriteIDraw(SpriteGroup, "j_cloud_2", 2) { layer = DrawLayer.GROUND, height = -800 };
				}
			}

			/// <summary>
			/// Each call moves the fore row 1 unit left, the mid row 0.5 and the back row 0.25.
			/// When a row has moved one tile width, twice the frame's source width and also the
			/// spacing between its copies, it jumps back by that amount, so the pattern repeats
			/// without a gap: with a 100-wide frame, foreX wraps from -200 to 0.
			/// </summary>
			public void Update()
			{
				Vector2 add = new Vector2(0, -36 * 2);
				moon.sprite.Update(add + new Vector2(750, 64), null);
				foreX -= 1f;
				midX -= 0.5f;
				backX -= 0.25f;

				if (foreX <= -fore[0].sprite.SpriteFrame.SourceSize.X * 2)
				{
					foreX += fore[0].sprite.SpriteFrame.SourceSize.X * 2;
				}
				if (midX <= -mid[0].sprite.SpriteFrame.SourceSize.X * 2)
				{
					midX += mid[0].sprite.SpriteFrame.SourceSize.X * 2;
				}
				if (backX <= -back[0].sprite.SpriteFrame.SourceSize.X * 2)
				{
					backX += back[0].sprite.SpriteFrame.SourceSize.X * 2;
				}

				for (int i = 0; i < fore.Length; i++)
				{
					// Fore clouds move against half of the camera shake offset and mid clouds
					// against a quarter; back clouds ignore the shake.
					fore[i].sprite.Update(add + new Vector2(i * fore[i].sprite.SpriteFrame.SourceSize.X * 2 + foreX, 0) - BaseGame.camera.ShakeOffset / 2, null);
				}
				for (int i = 0; i < mid.Length; i++)
				{
					mid[i].sprite.Update(add + new Vector2(i * mid[i].sprite.SpriteFrame.SourceSize.X * 2 + midX, 0) - BaseGame.camera.ShakeOffset / 4, null);
				}
				for (int i = 0; i < back.Length; i++)
				{
					back[i].sprite.Update(add + new Vector2(i * back[i].sprite.SpriteFrame.SourceSize.X * 2 + backX, 0), null);
				}
			}

			/// <summary>
			/// Adds the moon first, then the fore, mid and back rows.
			/// </summary>
			public void Draw(List<IDraw> list)
			{
				list.Add(moon);
				list.AddRange(fore);
				list.AddRange(mid);
				list.AddRange(back);
			}
		}
	}
}
