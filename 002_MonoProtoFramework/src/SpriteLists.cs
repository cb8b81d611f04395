/*
 * Keeps a sprite sheet catalogue that is saved as XML beside a text file of tile stamps. Each
 * Sprite and CompactSpriteGenerator holds two image indexes. SourceImageIndex points into the
 * list's own sourceimages paths and is what gets saved. OverallImageIndex points into
 * BaseGame.backgroundtextures and is rebuilt at run time by matching paths. After LoadList, Setup
 * must run to resolve those indexes, cut each compact sheet into expandedSprites and read the tile
 * stamps. SaveList maps run-time indexes back to paths before writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;


namespace MonoProtoFramework
{
	public class SpriteList
	{
		const string TILE_STAMP_EXTENSION = ".tilestamps";

		private static XmlSerializer deserializer = new XmlSerializer(typeof(SpriteList));

		public List<Sprite> sprites { get; set; }

		public List<string> sourceimages { get; set; }

		public string filename { get; set; }
		public List<string> tagNames { get; set; }
		public List<TileRectSet> tileRects { get; set; }
		public List<CompactSpriteGenerator> compactSprites { get; set; }

		/// <summary>
		/// Not saved. Setup and AddCompactSprite rebuild it from compactSprites.
		/// </summary>
		[XmlIgnore]
		public List<Sprite> expandedSprites { get; set; }

		[XmlIgnore]
		public List<TileStamp> TileStamps { get; set; }

		public SpriteList()
		{
			this.sprites = new List<Sprite>();
			this.sourceimages = new List<string>();
			this.tagNames = new List<string>();
			this.tileRects = new List<TileRectSet>();
			this.TileStamps = new List<TileStamp>();
			this.compactSprites = new List<CompactSpriteGenerator>();
			this.expandedSprites = new List<Sprite>();
		}

		/// <summary>
		/// Writes the current state to the given name plus ".xml", without the clean-up steps
		/// SaveList runs first.
		/// </summary>
		public void TestFilePopulate(string filename)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(filename + ".xml", settings))
			{
				deserializer.Serialize(writer, this, null);
			}
		}


		public void SaveList()
		{
			// Order matters: sourceimages is rebuilt from the run-time indexes and compact sheet
			// sizes are refreshed before serializing, so the file records exactly the images in
			// use.
			CleanUpSourceImageList();

			WriteCorrectImageSizes();

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(this.filename + ".xml", settings))
			{
				deserializer.Serialize(writer, this, null);
			}

			SaveTileStamps(this.filename);
		}

		private void WriteCorrectImageSizes()
		{
			foreach(CompactSpriteGenerator CSG in compactSprites)
			{
				// Stores the texture's real size, which UncompactSprite checks on load, so an
				// image whose size has changed since saving throws during the next Setup.
				CSG.sourcerect.Width = BaseGame.GetBackgroundTexture(CSG.OverallImageIndex).Width;
				CSG.sourcerect.Height = BaseGame.GetBackgroundTexture(CSG.OverallImageIndex).Height;
			}
		}
		private void CleanUpDeadImages()
		{
			// Walks backwards so that a removal does not skip the next sprite.
			for (int i = sprites.Count - 1; i>=0; i--)
			{
				if (sprites[i].Dead)
				{
					sprites.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// True when the sprite is one cell of a compact sheet. That means it uses the same image,
		/// has the cell size, sits at X and Y that are multiples of the cell size, and overlaps the
		/// sheet area.
		/// </summary>
		private bool IsSpriteInCompact(int spriteIdx)
		{
			foreach(CompactSpriteGenerator csg in compactSprites)
			{
				if (sprites[spriteIdx].OverallImageIndex == csg.OverallImageIndex &&
					sprites[spriteIdx].sourcerect.Width == csg.SpriteWidth && 
					sprites[spriteIdx].sourcerect.Height == csg.SpriteHeight &&
					sprites[spriteIdx].sourcerect.X % csg.SpriteWidth == 0 &&
					sprites[spriteIdx].sourcerect.Y % csg.SpriteHeight == 0 &&
					sprites[spriteIdx].sourcerect.Intersects(csg.sourcerect))
				{
					return true;
				}
			}
			return false;
		}

		public string[] GetTagNamesForDropdown()
		{
			List<string> retval = new List<string>(tagNames);
			// "All" takes index 0, so a dropdown index n above 0 refers to tagNames[n - 1].
			retval.Insert(0, "All");

			return retval.ToArray();
		}

		private void CleanUpSourceImageList()
		{
			// Rebuilt from scratch, so paths no longer used by any sprite or sheet drop out. Every
			// SourceImageIndex is re-pointed at the new position of its path.
			this.sourceimages.Clear();

			foreach (Sprite s in this.sprites)
			{
				if (!sourceimages.Contains(BaseGame.backgroundtextures[s.OverallImageIndex].FilePath))
				{
					sourceimages.Add(BaseGame.backgroundtextures[s.OverallImageIndex].FilePath);
				}
				s.SourceImageIndex = sourceimages.IndexOf(BaseGame.backgroundtextures[s.OverallImageIndex].FilePath);
			}

			foreach (CompactSpriteGenerator csg in this.compactSprites)
			{
				if (!sourceimages.Contains(BaseGame.backgroundtextures[csg.OverallImageIndex].FilePath))
				{
					sourceimages.Add(BaseGame.backgroundtextures[csg.OverallImageIndex].FilePath);
				}
				csg.SourceImageIndex = sourceimages.IndexOf(BaseGame.backgroundtextures[csg.OverallImageIndex].FilePath);
			}
		}


		public static SpriteList LoadList(string filename)
		{
			SpriteList retval;

			// A missing file shows a message and returns an empty list carrying this filename, so
			// it can still be saved. A loaded list takes its filename from the XML.
			if (File.Exists(filename + ".xml") == false)
			{
				BaseGame.AddTempText(new MovingText("Sprite List file " + filename + " not found", new Vector2(500, 100), TextDirection.DOWN, 2, true, Color.Red));
				retval = new SpriteList();
				retval.filename = filename;
			}
			else
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				using (XmlReader reader = XmlReader.Create(filename + ".xml", settings))
				{
					retval = (SpriteList)deserializer.Deserialize(reader);
				}
			}

			return retval;
		}

		private void UncompactSprites()
		{
			foreach (CompactSpriteGenerator csg in this.compactSprites)
			{
				this.UncompactSprite(csg);
			}
		}

		private void UncompactSprite(CompactSpriteGenerator csg)
		{
			// A FakeSprites count adds that many zero-sized sprites marked Dead, filling expanded
			// indexes without cutting the image. Their UID stays -1.
			if (csg.FakeSprites != -1)
			{
				for (int j = 0; j < csg.FakeSprites; j++)
				{
					this.expandedSprites.Add(new Sprite(new Rectangle(0,0,0,0), csg.OverallImageIndex));
					this.expandedSprites[this.expandedSprites.Count - 1].SourceImageIndex = csg.SourceImageIndex;
					this.expandedSprites[this.expandedSprites.Count - 1].Dead = true;
				}
			}
			else
			{
				int width = BaseGame.GetBackgroundTexture(csg.OverallImageIndex).Width;
				int height = BaseGame.GetBackgroundTexture(csg.OverallImageIndex).Height;

				if (width != csg.sourcerect.Width || height != csg.sourcerect.Height)
				{
					throw new Exception("Unexpected size of image for uncompacting on image " + BaseGame.backgroundtextures[csg.OverallImageIndex].FilePath);
				}

				// Each cell takes the sprite size plus the gap, and there is also a gap before the
				// first cell. A 100 pixel wide image with 16 pixel sprites and a gap of 1 has a
				// pitch of 17, so 100 / 17 = 5 columns at X 1, 18, 35, 52 and 69.
				for (int y = 0; y < height / (csg.SpriteHeight + csg.SpriteGap); y++)
				{
					for (int x = 0; x < width / (csg.SpriteWidth + csg.SpriteGap); x++)
					{
						this.expandedSprites.Add(new Sprite(new Rectangle(x * (csg.SpriteWidth + csg.SpriteGap) + csg.SpriteGap, y * (csg.SpriteHeight + csg.SpriteGap) + csg.SpriteGap, csg.SpriteWidth, csg.SpriteHeight), csg.OverallImageIndex));
						this.expandedSprites[this.expandedSprites.Count - 1].SourceImageIndex = csg.SourceImageIndex;
						// UID is the sprite's index in expandedSprites, the number tile brushes
						// and stamps use for tiles.
						this.expandedSprites[this.expandedSprites.Count - 1].UID = this.expandedSprites.Count - 1;
					}
				}

				// The banner only shows for sheets added after Setup, through AddCompactSprite.
				if (this.CompletedSetup == true)
				{
					BaseGame.AddBanner("Added " + (height / (csg.SpriteHeight + csg.SpriteGap) * (width / (csg.SpriteWidth + csg.SpriteGap))) + " sprites");
				}
			}
		}

		private void SaveTileStamps(string filename)
		{
			using (StreamWriter sw = new StreamWriter(filename + SpriteList.TILE_STAMP_EXTENSION))
			{
				foreach (TileStamp ts in this.TileStamps)
				{
					sw.WriteLine(ts.ToString());
				}
			}
		}

		private void LoadTileStamps()
		{
			String filepath = this.filename + SpriteList.TILE_STAMP_EXTENSION;

			if (File.Exists(filepath))
			{
				using (StreamReader sr = new StreamReader(filepath))
				{
					string line;
					// The file is a series of blocks. Each block opens with a line starting
					// "StampStart," followed by data lines numbered from 0 within the block, so
					// the file must begin with such a line. Each stamp is stored when the next
					// block begins, and the last one after the loop.
					TileStamp newstamp = null;
					int lineidx = 0;
					while ((line = sr.ReadLine()) != null)
					{
						if (line.StartsWith("StampStart,"))
						{
							if (newstamp != null)
							{
								this.TileStamps.Add(newstamp);
							}
							lineidx = 0;
							newstamp = new TileStamp(line);
						}
						else
						{
							newstamp.ReadInData(line, lineidx);
							lineidx++;
						}
					}
					if (newstamp != null)
					{
						this.TileStamps.Add(newstamp);
					}
				}
			}
		}

		public void Setup()
		{
			// Image indexes must be resolved before uncompacting, because uncompacting reads
			// OverallImageIndex and texture sizes.
			for (int i = 0; i < this.tileRects.Count; i++)
			{
				this.tileRects[i].Update();
			}

			SetupOverallImageIDs();

			UncompactSprites();
			LoadTileStamps();
			for (int i = 0; i < this.sprites.Count; i++)
			{
				this.sprites[i].UID = i;
			}

			// Set last, so the initial expansion shows no banners.
			this.CompletedSetup = true;
		}

		private bool CompletedSetup = false;

		private void SetupOverallImageIDs()
		{
			// When sourceimages is empty, each sprite's SourceImageIndex is read as a direct index
			// into BaseGame.backgroundtextures. That index is copied to OverallImageIndex, its
			// path is added to sourceimages, and SourceImageIndex is re-pointed there. Otherwise
			// each SourceImageIndex names a saved path, which is looked up once and cached in
			// overallImageLookup.
			bool spriteListIsUpToDate = (this.sourceimages.Count == 0);
			Dictionary<int, int> overallImageLookup = new Dictionary<int, int>();
			for (int i = 0; i < this.sprites.Count; i++)
			{
				if (spriteListIsUpToDate)
				{
					if (this.sprites[i].SourceImageIndex < BaseGame.backgroundtextures.Count)
					{
						string sourceImageName = BaseGame.backgroundtextures[this.sprites[i].SourceImageIndex].FilePath;
						if (sourceimages.Contains(sourceImageName) == false)
						{
							sourceimages.Add(sourceImageName);
						}
						this.sprites[i].OverallImageIndex = this.sprites[i].SourceImageIndex;
						this.sprites[i].SourceImageIndex = this.sourceimages.IndexOf(sourceImageName);
					}
					else
					{
						// An index past the loaded textures throws and stops Setup.
						throw new Exception("Not found source image: " + this.sprites[i].SourceImageIndex);
					}
				}
				else
				{
					if (overallImageLookup.ContainsKey(this.sprites[i].SourceImageIndex) == false)
					{
						// The first texture with an identical path wins. If none matches, the
						// check below throws.
						for (int j = 0; j < BaseGame.backgroundtextures.Count; j++)
						{
							if (BaseGame.backgroundtextures[j].FilePath == this.sourceimages[this.sprites[i].SourceImageIndex])
							{
								overallImageLookup.Add(this.sprites[i].SourceImageIndex, j);
								break;
							}
						}
					}

					if (overallImageLookup.ContainsKey(this.sprites[i].SourceImageIndex) == false)
					{
						throw new Exception("Not found source image: " + this.sourceimages[this.sprites[i].SourceImageIndex]);
					}

					this.sprites[i].OverallImageIndex = overallImageLookup[this.sprites[i].SourceImageIndex];
				}
			}


			// Compact sheets always go through the path lookup, sharing any cache entries filled
			// by the sprites.
			for (int i = 0; i < this.compactSprites.Count; i++)
			{
				if (overallImageLookup.ContainsKey(this.compactSprites[i].SourceImageIndex) == false)
				{
					for (int j = 0; j < BaseGame.backgroundtextures.Count; j++)
					{
						if (BaseGame.backgroundtextures[j].FilePath == this.sourceimages[this.compactSprites[i].SourceImageIndex])
						{
							overallImageLookup.Add(this.compactSprites[i].SourceImageIndex, j);
							break;
						}
					}
				}

				if (overallImageLookup.ContainsKey(this.compactSprites[i].SourceImageIndex) == false)
				{
					throw new Exception("Not found source image: " + this.sourceimages[this.compactSprites[i].SourceImageIndex]);
				}

				this.compactSprites[i].OverallImageIndex = overallImageLookup[this.compactSprites[i].SourceImageIndex];
			}
		}

		/// <summary>
		/// A selection matches an existing set when both hold the same number of sprites and every
		/// selected sprite is in the set, in any order. A match returns its index and adds nothing.
		/// Otherwise the new set is appended and the editor is marked as changed.
		/// </summary>
		internal int AddTileRectIfUniqueOrReturnIdx(HashSet<int> allSelectedSprites)
		{
			for (int i = 0; i < this.tileRects.Count; i++)
			{
				if (allSelectedSprites.Count == this.tileRects[i].Count)
				{
					bool found = true;
					foreach (int sprite in allSelectedSprites)
					{
						if (tileRects[i].Contains(sprite) == false)
						{
							found = false;
							break;
						}
					}
					if (found)
					{
						BaseGame.AddBanner("Existing Tile Rect Found");
						return i;
					}
				}
			}


			SpriteListEditor.UnsavedChanges = true;
			tileRects.Add(new TileRectSet(allSelectedSprites));
			return tileRects.Count - 1;
		}

		/// <summary>
		/// Returns the first tile rect set holding the tile, or -1.
		/// </summary>
		public int FindTileIdInTileRects(int tileID)
		{
			for (int i = 0; i < this.tileRects.Count; i++)
			{
				if (this.tileRects[i].sprites.Contains(tileID))
				{
					return i;
				}
			}

			return -1;
		}

		internal void AddTileStamp(TileStamp newstamp)
		{
			TileStamps.Add(newstamp);
		}

		internal void SetupNewSprite(Sprite sprite)
		{
			string sourceFileName = BaseGame.backgroundtextures[sprite.OverallImageIndex].FilePath;
			// A path not yet in sourceimages leaves SourceImageIndex unchanged. SaveList assigns
			// it when it rebuilds that list.
			if (sourceimages.Contains(sourceFileName))
			{
				sprite.SourceImageIndex = sourceimages.IndexOf(sourceFileName);
			}
			sprites.Add(sprite);
		}

		internal void AddCompactSprite(CompactSpriteGenerator compactSpriteGenerator)
		{
			compactSprites.Add(compactSpriteGenerator);

			// uncompact it right away
			UncompactSprite(compactSpriteGenerator);
		}

		public Sprite GetExpandedSprite(int correctSpriteIdx)
		{
			// Out-of-range indexes, -1 included, give null rather than throwing.
			if (expandedSprites.Count > correctSpriteIdx && correctSpriteIdx > -1)
			{
				return expandedSprites[correctSpriteIdx];
			}
			return null;
		}

		/// <summary>
		/// Whether a sprite carries the named tag.
		/// </summary>
		public bool ContainsTag(int spriteIdx, string tagName)
		{
			// An unknown tag name gives -1 and so false.
			int tag = this.tagNames.IndexOf(tagName);
			return tag != -1 && this.sprites[spriteIdx].Tags.Contains(tag);
		}

		public List<string> GetTagsForSprite(int spriteIdx)
		{
			// Tag indexes outside tagNames are left out rather than throwing.
			return this.sprites[spriteIdx].Tags.Where(t => t >= 0 && t < this.tagNames.Count).Select(t => this.tagNames[t]).ToList();
		}

		/// <summary>
		/// The file name of the image a sprite (or an expanded sprite) is cut from.
		/// </summary>
		public string GetFilenameForSprite(int spriteIdx, bool expanded)
		{
			// Plain and expanded indexes address different lists, sprites and expandedSprites.
			return (expanded ? GetExpandedSprite(spriteIdx) : this.sprites[spriteIdx]).GetTextureName();
		}

		/// <summary>
		/// How many frames an animated sprite has: the sprite and those after it in the list that
		/// continue it as a strip (same image, same size, same row, each right next to the one
		/// before). 1 for a sprite that is not animated.
		/// </summary>
		public int GetAnimatedFrameCount(int spriteIdx)
		{
			int count = 1;
			while (spriteIdx + count < this.sprites.Count)
			{
				// Sprites at X 0, 16 and 32, each 16 wide, in one row of one image give 3. A
				// fourth sprite at X 64 stops the count.
				Rectangle previous = this.sprites[spriteIdx + count - 1].sourcerect;
				Sprite next = this.sprites[spriteIdx + count];
				if (next.OverallImageIndex != this.sprites[spriteIdx].OverallImageIndex || next.sourcerect.Size != previous.Size
					|| next.sourcerect.Y != previous.Y || next.sourcerect.X != previous.Right)
					break;
				count++;
			}
			return count;
		}

		/// <summary>
		/// For the compacted sheet a sprite is cut from: X is the expanded index of its first
		/// sprite and Y how many expanded sprites it gives; (-1, 0) when the image is not
		/// compacted.
		/// </summary>
		public Point GetCompactSpriteInfo(int spriteIdx)
		{
			int image = this.sprites[spriteIdx].OverallImageIndex;
			int start = 0;
			foreach (CompactSpriteGenerator csg in this.compactSprites)
			{
				// Must use the same formula and the same compactSprites order as UncompactSprite.
				// A first sheet of 4 fake sprites and a second grid of 3 rows by 5 columns give
				// (4, 15) for a sprite on the second sheet's image.
				int count = csg.FakeSprites != -1 ? csg.FakeSprites
					: (csg.sourcerect.Height / (csg.SpriteHeight + csg.SpriteGap)) * (csg.sourcerect.Width / (csg.SpriteWidth + csg.SpriteGap));
				if (csg.OverallImageIndex == image)
					return new Point(start, count);
				start += count;
			}
			return new Point(-1, 0);
		}

		public bool IsUsedForCompactedSprites(int textureIdx)
		{
			return this.compactSprites.Exists(c => c.OverallImageIndex == textureIdx);
		}

		/// <summary>
		/// Records an error for every tile stamp holding a placeholder tile.
		/// </summary>
		public void CheckForPlaceholderInTilestamps()
		{
			for (int i = 0; i < this.TileStamps.Count; i++)
			{
				// Cast turns the stamp's tile collection into a sequence of ints.
				RecordFirstPlaceholderTile("Tile stamp " + i, this.TileStamps[i].tileCollection.Cast<int>());
			}
		}

		/// <summary>
		/// Records an error for every tile brush (tile set) holding a placeholder tile.
		/// </summary>
		public void CheckForPlaceholderInBrushes()
		{
			for (int i = 0; i < this.tileRects.Count; i++)
			{
				RecordFirstPlaceholderTile("Tile brush " + i, this.tileRects[i].sprites);
			}
		}

		private void RecordFirstPlaceholderTile(string holder, IEnumerable<int> tiles)
		{
			foreach (int tile in tiles)
			{
				// -1 marks an empty cell, and indexes with no expanded sprite are ignored. The
				// break limits it to one error per stamp or brush.
				if (tile != -1 && GetExpandedSprite(tile) != null && GetExpandedSprite(tile).IsPlaceholder())
				{
					BaseGame.RecordError(holder + " uses placeholder tile " + tile);
					break;
				}
			}
		}

		public int GetStampFromTile(int spriteIdx)
		{
			for (int i=0;i< this.TileStamps.Count; i++)
			{
				// Returns the first stamp holding the sprite, or -1.
				if (this.TileStamps[i].Contains(spriteIdx))
				{
					return i;
				}
			}

			return -1;
		}
	}

	[System.Diagnostics.DebuggerDisplay("Pos:{sourcerect} ImageIDX:{SourceImageIndex} Origin:{Origin}")] 
	public class Sprite
	{
		public Rectangle sourcerect;
		public int SourceImageIndex;

		public Vector2 Origin;

		public List<int> Tags;


		// THESE ARE USED PURELY AT RUN TIME

		[XmlIgnore]
		public int OverallImageIndex;

		/// <summary>
		/// Unlike the fields around it, Dead is serialized. It marks sprites CleanUpDeadImages
		/// removes, as well as FakeSprites fillers.
		/// </summary>
		public bool Dead = false;

		/// <summary>
		/// The sprite's index in its own list (sprites or expandedSprites), set when the list is
		/// set up.
		/// </summary>
		[XmlIgnore]
		public int UID = -1;

		public Point sourceLoc { get { return this.sourcerect.Location; } }
		public Point sourceSize { get { return this.sourcerect.Size; } }

		/// <summary>
		/// An OverallImageIndex of -1 falls back to SourceImageIndex.
		/// </summary>
		private int TextureIndex { get { return this.OverallImageIndex == -1 ? this.SourceImageIndex : this.OverallImageIndex; } }

		/// <summary>
		/// The path of the image the sprite is cut from.
		/// </summary>
		public string GetTexturePath()
		{
			return BaseGame.GetTexture(TextureIndex).FilePath;
		}

		public string GetTextureName()
		{
			return BaseGame.GetTexture(TextureIndex).FileName;
		}

		/// <summary>
		/// Whether the sprite is cut from a placeholder image.
		/// </summary>
		public bool IsPlaceholder()
		{
			// A case-sensitive test on the full path, so a folder named Placeholder marks every
			// sprite under it.
			return GetTexturePath().Contains("Placeholder");
		}

		public Sprite()
		{
			this.Origin = new Vector2();
			this.Tags = new List<int>();

			// Deserialized sprites point at image 0 until SetupOverallImageIDs fills in the real
			// index.
			this.OverallImageIndex = 0;
		}

		public Sprite(Rectangle sr, int sourceImageIndex)
		{
			this.sourcerect = sr;
			this.SourceImageIndex = sourceImageIndex;
			this.OverallImageIndex = sourceImageIndex;
			this.Origin = new Vector2();
		}
		public Sprite(Rectangle sr, int sourceImageIndex, Vector2 origin)
		{
			this.sourcerect = sr;
			this.SourceImageIndex = sourceImageIndex;
			this.OverallImageIndex = sourceImageIndex;
			this.Origin = origin;
		}

		public Vector2 GetMiddleOrigin()
		{
			// Integer halves: a 15 by 9 sprite gives (7, 4).
			return new Vector2(this.sourcerect.Width / 2, this.sourcerect.Height / 2);
		}

		internal Point GetSize()
		{
			return this.sourcerect.Size;
		}
	}

	public class CompactSpriteGenerator
	{
		/// <summary>
		/// The sheet area. SaveList overwrites its size with the texture's size.
		/// </summary>
		public Rectangle sourcerect;
		public int SourceImageIndex;
		[XmlIgnore]
		public int OverallImageIndex;
		public int SpriteWidth;
		public int SpriteHeight;
		/// <summary>
		/// Pixels between cells, also left before the first row and column.
		/// </summary>
		public int SpriteGap;

		/// <summary>
		/// -1 means cut a real grid. Any other value is the number of dead filler sprites to add
		/// instead.
		/// </summary>
		public int FakeSprites = -1;

		public CompactSpriteGenerator() { }

		public CompactSpriteGenerator(int x, int y, int width, int height, int sourceimage, int spritewidth, int spriteheight, int spriteGap) {
			this.sourcerect = new Rectangle(x, y, width, height);
			this.SourceImageIndex = sourceimage;
			this.OverallImageIndex = sourceimage;
			SpriteWidth = spritewidth;
			SpriteHeight = spriteheight;
			this.SpriteGap = spriteGap;
		}
	}
}
