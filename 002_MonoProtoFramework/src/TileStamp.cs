using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Text;

namespace MonoProtoFramework
{
    /// <summary>
    /// A rectangle of tiles placed together. tileCollection is indexed [x, y] and holds indexes
    /// into BaseGame.allSprites' expanded sprites, the same ids the map grid uses; -1 is an empty
    /// cell. A block of cells can be selected with the mouse (Update) and placed as a whole.
    /// </summary>
    public class TileStamp
    {
        /// <summary>
        /// Pixel size of one tile when a stamp is shown in the editors and panels.
        /// </summary>
        public const int TILE_SIZE = 32;

        public int[,] tileCollection;

        public int Width { get { return tileCollection.GetLength(0); } }
        public int Height { get { return tileCollection.GetLength(1); } }

        /// <summary>
        /// Height in pixels when drawn at TILE_SIZE, so lists of stamps can be stacked.
        /// </summary>
        public int ActualHeight { get { return Height * TILE_SIZE; } }

        /// <summary>
        /// Cells under the mouse and at both ends of the selection; X = -1 means none.
        /// </summary>
        private Point hoveredTile = new Point(-1);
        private Point selectionStart = new Point(-1);
        private Point selectionEnd = new Point(-1);
        private bool selecting;

        /// <summary>
        /// A new stamp has every cell empty.
        /// </summary>
        public TileStamp(int width, int height)
        {
            tileCollection = new int[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    tileCollection[x, y] = -1;
                }
            }
        }

        /// <summary>
        /// Copy constructor: the tiles are copied, the selection is not.
        /// </summary>
        public TileStamp(TileStamp existing)
        {
            tileCollection = (int[,])existing.tileCollection.Clone();
        }

        /// <summary>
        /// Reads the header line written by ToString: "StampStart,width,height". The rows follow
        /// through ReadInData.
        /// </summary>
        public TileStamp(string line) : this(int.Parse(line.Split(',')[1]), int.Parse(line.Split(',')[2]))
        {
        }

        /// <summary>
        /// One data line is one row (lineidx is y), with the row's tile ids separated by commas.
        /// </summary>
        public void ReadInData(string line, int lineidx)
        {
            string[] values = line.Split(',');
            for (int x = 0; x < Width; x++)
            {
                tileCollection[x, lineidx] = int.Parse(values[x]);
            }
        }

        /// <summary>
        /// The header line, then one line per row, without a trailing line break, in the format
        /// the string constructor and ReadInData read back.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("StampStart," + Width + "," + Height);
            for (int y = 0; y < Height; y++)
            {
                sb.Append(Environment.NewLine);
                for (int x = 0; x < Width; x++)
                {
                    sb.Append(x == 0 ? "" : ",").Append(tileCollection[x, y]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a stamp from selected expanded sprites of one source image, laid out as they sit
        /// on the image: the top-left selected sprite is cell (0,0) and one sprite step is one
        /// cell. Cells that were not selected stay empty. Sprites from more than one image give a
        /// red banner and null.
        /// </summary>
        public static TileStamp CreateTileStampFromSingleSourceImage(HashSet<int> selectedSprites)
        {
            Sprite first = null;
            int minX = int.MaxValue, minY = int.MaxValue;
            foreach (int idx in selectedSprites)
            {
                Sprite sprite = BaseGame.allSprites.GetExpandedSprite(idx);
                if (first == null)
                {
                    first = sprite;
                }
                else if (sprite.OverallImageIndex != first.OverallImageIndex)
                {
                    BaseGame.AddBanner("Stamp sprites must come from one source image", Color.Red);
                    return null;
                }
                minX = Math.Min(minX, sprite.sourcerect.X);
                minY = Math.Min(minY, sprite.sourcerect.Y);
            }
            if (first == null)
            {
                return null;
            }

            // The step between cells is the smallest offset from the top-left edge, which includes
            // any gap between the sprites; a single column or row steps by the sprite size.
            int stepX = first.sourcerect.Width;
            int stepY = first.sourcerect.Height;
            foreach (int idx in selectedSprites)
            {
                Rectangle rect = BaseGame.allSprites.GetExpandedSprite(idx).sourcerect;
                if (rect.X > minX && rect.X - minX < stepX) stepX = rect.X - minX;
                if (rect.Y > minY && rect.Y - minY < stepY) stepY = rect.Y - minY;
            }

            Dictionary<int, Point> cells = new Dictionary<int, Point>();
            Point size = Point.Zero;
            foreach (int idx in selectedSprites)
            {
                Rectangle rect = BaseGame.allSprites.GetExpandedSprite(idx).sourcerect;
                Point cell = new Point((int)Math.Round((rect.X - minX) / (float)stepX), (int)Math.Round((rect.Y - minY) / (float)stepY));
                cells[idx] = cell;
                size.X = Math.Max(size.X, cell.X + 1);
                size.Y = Math.Max(size.Y, cell.Y + 1);
            }

            TileStamp stamp = new TileStamp(size.X, size.Y);
            foreach (KeyValuePair<int, Point> entry in cells)
            {
                stamp.tileCollection[entry.Value.X, entry.Value.Y] = entry.Key;
            }
            return stamp;
        }

        /// <summary>
        /// Packs the stamp's distinct tiles, in row order, into a near-square block with no empty
        /// cells between them, so it serves as a palette to pick tiles from.
        /// </summary>
        public void ConvertToPalette()
        {
            List<int> tiles = new List<int>();
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (tileCollection[x, y] != -1 && !tiles.Contains(tileCollection[x, y]))
                    {
                        tiles.Add(tileCollection[x, y]);
                    }
                }
            }
            if (tiles.Count == 0)
            {
                return;
            }

            // E.g. 10 tiles give a 4 wide, 3 high palette with the last two cells empty.
            int width = (int)Math.Ceiling(Math.Sqrt(tiles.Count));
            int height = (tiles.Count + width - 1) / width;
            tileCollection = new TileStamp(width, height).tileCollection;
            for (int i = 0; i < tiles.Count; i++)
            {
                tileCollection[i % width, i / width] = tiles[i];
            }
            ClearSelected();
            SpriteListEditor.UnsavedChanges = true;
        }

        public bool Contains(int spriteIdx)
        {
            foreach (int tile in tileCollection)
            {
                if (tile == spriteIdx)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mouse handling for the stamp drawn at TILE_SIZE with its top-left at x, y in screen
        /// space: a left press starts a selection on the cell under the mouse and dragging extends
        /// it.
        /// </summary>
        public void Update(int x, int y)
        {
            Point mouse = BaseGame.mouseInput.MousePosition.Location;
            hoveredTile = new Point(-1);
            if (mouse.X >= x && mouse.Y >= y && mouse.X < x + Width * TILE_SIZE && mouse.Y < y + Height * TILE_SIZE)
            {
                hoveredTile = new Point((mouse.X - x) / TILE_SIZE, (mouse.Y - y) / TILE_SIZE);
            }

            if (BaseGame.mouseInput.MouseLeftButtonJustPressed && hoveredTile.X != -1)
            {
                selecting = true;
                selectionStart = hoveredTile;
                selectionEnd = hoveredTile;
            }
            else if (selecting)
            {
                if (!BaseGame.mouseInput.mouseLeftPressed)
                {
                    selecting = false;
                }
                else if (hoveredTile.X != -1)
                {
                    selectionEnd = hoveredTile;
                }
            }
        }

        /// <summary>
        /// The selected block in cells, whichever way it was dragged; empty when nothing is
        /// selected.
        /// </summary>
        private Rectangle GetSelectedArea()
        {
            if (selectionStart.X == -1)
            {
                return Rectangle.Empty;
            }
            return new Rectangle(Math.Min(selectionStart.X, selectionEnd.X), Math.Min(selectionStart.Y, selectionEnd.Y),
                Math.Abs(selectionStart.X - selectionEnd.X) + 1, Math.Abs(selectionStart.Y - selectionEnd.Y) + 1);
        }

        public bool MultipleTilesSelected
        {
            get
            {
                Rectangle area = GetSelectedArea();
                return area.Width * area.Height > 1;
            }
        }

        /// <summary>
        /// The selected block's tiles, indexed [x, y] from its top-left.
        /// </summary>
        public int[,] GetTilesToPlaceInRelativeLocations()
        {
            Rectangle area = GetSelectedArea();
            int[,] tiles = new int[area.Width, area.Height];
            for (int x = 0; x < area.Width; x++)
            {
                for (int y = 0; y < area.Height; y++)
                {
                    tiles[x, y] = tileCollection[area.X + x, area.Y + y];
                }
            }
            return tiles;
        }

        public void ClearSelected()
        {
            selecting = false;
            selectionStart = new Point(-1);
            selectionEnd = new Point(-1);
        }

        /// <summary>
        /// Draws each tile as a tileSize square from location. Empty cells are shaded unless
        /// skipEmptyTiles; showSelection marks the selected block and the cell under the mouse;
        /// showOutline frames the whole stamp.
        /// </summary>
        public void Draw(BaseGame game, Point location, Color color, bool showGrid, int tileSize, bool skipEmptyTiles = false, bool showSelection = true, bool showOutline = false)
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    Rectangle dest = new Rectangle(location.X + x * tileSize, location.Y + y * tileSize, tileSize, tileSize);
                    if (tileCollection[x, y] >= 0)
                    {
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(tileCollection[x, y]), dest, color);
                    }
                    else if (!skipEmptyTiles)
                    {
                        game.DrawColoredRectangle(dest, Color.Black * 0.3f);
                    }
                    if (showGrid)
                    {
                        game.DrawRectOutline(Color.Gray, dest, 1);
                    }
                }
            }
            if (showSelection)
            {
                Rectangle area = GetSelectedArea();
                if (area != Rectangle.Empty)
                {
                    game.DrawRectOutline(Color.Gold, new Rectangle(location.X + area.X * tileSize, location.Y + area.Y * tileSize, area.Width * tileSize, area.Height * tileSize), 2);
                }
                if (hoveredTile.X != -1)
                {
                    game.DrawRectOutline(Color.White, new Rectangle(location.X + hoveredTile.X * tileSize, location.Y + hoveredTile.Y * tileSize, tileSize, tileSize), 1);
                }
            }
            if (showOutline)
            {
                game.DrawRectOutline(Color.White, new Rectangle(location, new Point(Width * tileSize, Height * tileSize)), 1);
            }
        }

        /// <summary>
        /// Draws the stamp's tiles in the world like map tiles, leaving empty cells out.
        /// </summary>
        public void DrawIngame(BaseGame game, Point location, int tileSize)
        {
            Draw(game, location, Color.White, false, tileSize, true, false, false);
        }

        /// <summary>
        /// Equal when the sizes and every tile match.
        /// </summary>
        public override bool Equals(object obj)
        {
            TileStamp other = obj as TileStamp;
            if (other == null || other.Width != Width || other.Height != Height)
            {
                return false;
            }
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    if (tileCollection[x, y] != other.tileCollection[x, y])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return Width * 397 ^ Height;
        }
    }
}
